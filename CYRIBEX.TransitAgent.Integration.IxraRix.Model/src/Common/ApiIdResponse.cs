namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Common
{
    /// <summary>
    /// Status plus the identifier the bank's API assigned to the document.
    /// </summary>
    public class ApiIdResponse : CommonStatus
    {
        // Document's bank's API id
        public string? ApiId { get; set; }
    }
}
