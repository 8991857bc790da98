namespace Aura.Core.Common
{
    /// <summary>
    /// Payload byte of a command 0x12 read that selects the table: 0x01 reads the tank times
    /// (GasTankEtalonTime, GasTankCurrentTime).
    /// </summary>
    public enum EcuTableId : byte
    {
        Etalons = 0x01,
    }
}
