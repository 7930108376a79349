/*
 * Describes one generic letter type and its group. Every field is a string, including both
 * attachment flags, so no boolean parsing happens here.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Dictionaries;

public sealed class GenericLetterType
{
    public string LetterType { get; set; }
    public string SystemName { get; set; }
    public string Template { get; set; }
    public string GroupName { get; set; }
    public string SysGroupName { get; set; }
    public string GroupId { get; set; }
    public string AttachmentsEnabled { get; set; }
    public string AttachmentsEnabledBf { get; set; }
}
