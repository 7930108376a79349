/*
 * Shared status result: bank status, message, optional parent document number and meta text,
 * creation time and an unauthorized-error flag.
 */
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using System;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Common
{
    public class CommonStatus
    {
        public DateTime? CreateDateTime { get; set; }
        public BankStatus BankStatus { get; set; }
        public string Message { get; set; }
        public string? ParentDocumentNumber { get; set; }
        public string? Meta { get; set; }
        public bool IsUnauthorizedError { get; set; } = false;
    }
}
