/*
 * Describes the bank status of one document: creation time, operation and value dates, the
 * BankStatus, a text message and a parent document number.
 */
using System;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Common
{
    public class CommonStatus
    {
        public DateTime? CreateDateTime { get; set; }
        public DateTime? OperationDate { get; set; }
        public DateTime? ValDate { get; set; }
        public BankStatus BankStatus { get; set; }
        public string Message { get; set; }

        public string ParentDocumentNumber { get; set; }
    }
}
