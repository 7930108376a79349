/*
 * Certificate details for a GozAttachment: number, amount and a Date written as yyyy-MM-dd,
 * without time.
 */
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.JSON;
using System;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter.Request
{
    public class CertificateInfo
    {
        public string? Number { get; set; }
        [JsonConverter(typeof(OnlyDateDateTimeConverter))]
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
    }
}
