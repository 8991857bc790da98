/*
 * One ECU parameter: where it sits in a reply (Command, Index, Size, found by Key), its raw Value
 * and the Divider-scaled ValueDivided, and display data such as title, group, format, icon,
 * minimum, maximum, warning level, and expert, active and enabled flags.
 */
namespace Aura.Core.Common.Interfaces
{
    public interface IEcuParameter
    {
        byte Command { get; }
        int Index { get; }
        int Size { get; set; }
        string Key { get; }
        long Value { get; set; }
        decimal Divider { get; set; }
        decimal ValueDivided { get; set; }
        int Type { get; set; }
        int Id { get; set; }
        string Title { get; set; }
        bool IsExpertMode { get; set; }
        int? Parentid { get; set; }
        int? Payload { get; set; }
        string Group { get; set; }
        string StringFormat { get; set; }
        string Icon { get; set; }
        decimal Minimum { get; set; }
        decimal Maximum { get; set; }
        decimal Warning { get; set; }
        bool IsActive { get; set; }
        bool IsEnabled { get; set; }
        bool IsUnknown { get; set; }
        string Tooltip { get; set; }
        object AdditionalData { get; set; }
        int FVersion { get; set; }
    }
}
