/*
 * Asks for the statement of one account on a given date, with an optional creation time.
 */
using System;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Statements
{
    public class StatementRequest
    {
        public string AccountNumber { get; set; }
        public DateTime? CreateDateTime { get; set; }
        /// <summary>
        /// Not nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime StatementDate { get; set; }
    }
}
