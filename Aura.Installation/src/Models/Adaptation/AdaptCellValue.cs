/*
 * Cell kinds are numbered from 1, so the default zero matches no member.
 */
namespace Aura.Installation.Models.Adaptation
{
    public enum AdaptCellValue
    {
        None = 0x01,

        PetrolType = 0x2,

        GasType = 0x3,

        DeviationType = 0x4,
    }
}
