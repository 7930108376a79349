// Stand-in for the CAPICOM Certificates COM class: the certificates of a store read from a folder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CAPICOM
{
    public sealed class Certificates : ICertificates2
    {
        private readonly List<Certificate> _items;

        internal Certificates(IEnumerable<Certificate> items) => _items = items.ToList();

        /// <summary>
        /// CAPICOM collections are 1-based.
        /// </summary>
        public object this[int Index] => _items[Index - 1];

        public int Count => _items.Count;

        /// <summary>
        /// Only the search by SHA1 thumbprint is offered; other kinds are not implemented.
        /// </summary>
        public Certificates Find(CAPICOM_CERTIFICATE_FIND_TYPE FindType, object varCriteria, bool bFindValidOnly = false)
        {
            if (FindType != CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_SHA1_HASH)
            {
                throw new NotImplementedException($"Certificates.Find({FindType})");
            }

            var thumbprint = Convert.ToString(varCriteria) ?? string.Empty;
            return new Certificates(_items.Where(c =>
                string.Equals(c.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase)
                && (!bFindValidOnly || (c.ValidFromDate <= DateTime.Now && DateTime.Now <= c.ValidToDate))));
        }

        void ICertificates2.ReservedSlot1() { }
    }
}
