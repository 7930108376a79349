// Stand-in for the CAPICOM Recipients COM class: the certificates an enveloped message is made for.
using System.Collections.Generic;

namespace CAPICOM
{
    public sealed class Recipients
    {
        internal List<Certificate> Items { get; } = new();

        public void Add(ICertificate pVal) => Items.Add((Certificate)pVal);

        public int Count => Items.Count;
    }
}
