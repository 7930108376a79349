/*
 * Bundles the letters received from the bank under the number of their parent document.
 */
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CurrencyControlBankLetter
{
    public class CurrencyControlLettersFromBank
    {
        public string ParentDocumentNumber { get; set; }

        public IEnumerable<CurrencyControlLetterFromBank> Messages { get; set; }
    }
}
