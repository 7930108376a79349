/*
 * Pairs an optional document description with its raw content bytes. It also holds an optional
 * parent document number and two processing flags.
 */
namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IMessageDocumentAggregate
    {
        public IDocumentInfo? DocumentInfo { get; set; }

        public bool InModuleProcessing { get; set; }
        public bool IsAccountInfos{ get; set; }

        public string? ParentDocumentNumber { get; set; }
        public byte[]? Content { get; set; }
    }
}
