/*
 * Bank account record exchanged with adapters. IsBankBicCalculated flags whether BankBic was
 * calculated, and ActivationDate may be null.
 */
using CYRIBEX.TransitAgent.Common.Interfaces;

using System;

namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class AdapterBankAccount
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string BankBic { get; set; }
        public bool IsBankBicCalculated { get; set; }
        public DateTime? ActivationDate { get; set; }
    }
}
