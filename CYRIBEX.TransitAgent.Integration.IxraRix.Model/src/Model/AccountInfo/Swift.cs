/*
 * Swift details for a client: name, juridical address, country code and city.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Model.AccountInfo
{
    public class Swift
    {
        public string ClientName { get; set; }
        public string JuridicalAddress { get; set; }
        public string CountryCode { get; set; }
        public string City { get; set; }
    }
}
