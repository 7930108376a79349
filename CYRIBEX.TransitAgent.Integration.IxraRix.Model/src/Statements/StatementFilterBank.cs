/*
 * Bank in a statement filter, with Bic and name and no JsonProperty attributes.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Statements
{
    public class StatementFilterBank
    {
        public string Bic { get; set; }
        public string Name { get; set; }
    }
}
