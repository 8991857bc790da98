namespace Aura.Core.Services
{
    /// <summary>
    /// The unit's working mode, sent as the byte of command 0x04. GSI and GSM name the two gas
    /// modes.
    /// </summary>
    public enum WorkingMode
    {
        Petrol = 1,
        Automatic = 2,
        Gas = 3,
        GSI = Automatic,
        GSM = Gas
    }
}
