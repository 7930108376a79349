// Stand-in for the CAPICOM PublicKey and OID COM classes: the algorithm of a certificate's key.
namespace CAPICOM
{
    public sealed class PublicKey
    {
        internal PublicKey(string algorithmOid) => Algorithm = new OID(algorithmOid);

        public OID Algorithm { get; }
    }

    public sealed class OID
    {
        internal OID(string value) => Value = value;

        public string Value { get; }
    }
}
