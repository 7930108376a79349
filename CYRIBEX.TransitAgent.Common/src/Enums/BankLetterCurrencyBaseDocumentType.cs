/*
 * Basis document for a currency letter, numbered from 1.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum BankLetterCurrencyBaseDocumentType
    {
        UniqueContractNumber = 1,
        Contract = 2 
    }
}
