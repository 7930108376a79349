/*
 * Abstract generic package: one Client plus a list of items of type T.
 */
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter.Request
{
    public abstract class BaseBankLetterPackage<T>
    {
        public Client Client { get; set; }
        public List<T> Items { get; set; }
    }
}
