/*
 * Postal address split into separate string fields, from post code and country down to house,
 * structure, building and office numbers, with no checks on any part.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Model.AccountInfo
{
    public class Address
    {
        public string PostCode { get; set; }
        public string Country { get; set; }
        public string Area { get; set; }
        public string Region { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string Street { get; set; }
        public string HouseNumber { get; set; }
        public string StructureNumber { get; set; }
        public string BuildingNumber { get; set; }
        public string OfficeNumber { get; set; }
    }
}
