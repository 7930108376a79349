/*
 * Adapter result that links fetched letters, held as raw bytes, to a parent document number.
 */
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetters
{
    public class LetterFromBankAdapterResponse
    {
        public string ParentDocumentNumber { get; set; }
        public byte[] Letters { get; set; }
    }
}
