/*
 * Letter attachment with inline string content, an optional hash and the name of its hash
 * algorithm.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter.Request
{
    public class Attachment
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string? Hash { get; set; }
        public string HashAlgorithm { get; set; }
        public string Content { get; set; }
    }
}
