/*
 * Client reference inside a letter package, identified by a long id.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter.Request
{
    public class Client
    {
        public long Id { get; set; }
    }
}
