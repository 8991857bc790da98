/*
 * Status codes with fixed values, 0x00 to 0x09, plus 0xFE for an unknown status. Any other cast
 * value has no name.
 */
namespace Aura.Core.Models
{
    public enum ErrorStatus
    {
        enstatusunvailable      = 0x00,
        enstatusnostatus        = 0x01,
        enstatusok				= 0x02,
        enstatuswarning			= 0x03,
        enstatuserror			= 0x04,
        enstatusshort			= 0x05,
        enstatusopen			= 0x06,
        enstatusnoconnection	= 0x07,
        enstatusoutoflimits     = 0x08,
        enstatusoutoftime		= 0x09,
        enstatusunknownstatus   = 0xFE,
    };       
}
