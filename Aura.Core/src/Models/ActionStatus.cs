/*
 * Action codes with fixed hex values, 0x01 to 0x07, plus 0xFE for an unknown action.
 */
namespace Aura.Core.Models
{
    public enum ActionStatus
    {
        enActionNoAction = 0x01,
        enActionDoNothing = 0x02,
        enActionG2P_Once = 0x03,
        enActionG2P_OnceAndAllTime = 0x04,
        enActionG2P2G = 0x05,
        enActionG2PFatal = 0x06,
        enActionPetrolOnly = 0x07,
        enActionUnknown = 0xFE
    }
}
