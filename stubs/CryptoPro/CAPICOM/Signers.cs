// Stand-in for the CAPICOM Signers and Signer COM classes: the signers of a verified or signed message.
using System.Collections.Generic;
using System.Linq;

namespace CAPICOM
{
    public sealed class Signers
    {
        private readonly List<Signer> _items;

        internal Signers(IEnumerable<Signer> items) => _items = items.ToList();

        public int Count => _items.Count;

        /// <summary>
        /// CAPICOM collections are 1-based.
        /// </summary>
        public object this[int Index] => _items[Index - 1];
    }

    public sealed class Signer : ISigner2
    {
        internal Signer(ICertificate certificate) => Certificate = certificate;

        public ICertificate Certificate { get; set; }
    }
}
