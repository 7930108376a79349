/*
 * Client record in the account info response: names, Ogrn, Okpo, Oktmo and Inn codes, a Kpp list,
 * address, Swift details and accounts. OgrnDate is a non-nullable DateTime, so when it is never
 * set it reads as DateTime.MinValue.
 */
using System;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Model.AccountInfo
{
    public class Client
    {
        public Account[] Accounts { get; set; }
        public string Ogrn { get; set; }
        public DateTime OgrnDate { get; set; }
        public string Okpo { get; set; }
        public string Oktmo { get; set; }
        public Address Address { get; set; }
        public Swift Swift { get; set; }
        public long Id { get; set; }
        public string BriefName { get; set; }
        public string FullName { get; set; }
        public string Inn { get; set; }
        public Kpp[] Kpps { get; set; }
    }
}
