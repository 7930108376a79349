/*
 * Describes the bank status of a whole package, with the same dates, BankStatus and message as
 * CommonStatus plus the package's own document number.
 */
using System;
using System.Collections.Generic;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Common
{
    public class PackageStatus
    {
        public DateTime? CreateDateTime { get; set; }
        public BankStatus BankStatus { get; set; }
        public DateTime? OperationDate { get; set; }
        public DateTime? ValDate { get; set; }
        public string Message { get; set; }
        public string PackageDocumentNumber { get; set; }
        
        /// <summary>
        /// Statuses of the single documents in the package, each a CommonStatus; null unless
        /// assigned.
        /// </summary>
        public ICollection<CommonStatus> ChildStatuses { get; set; }
    }
}
