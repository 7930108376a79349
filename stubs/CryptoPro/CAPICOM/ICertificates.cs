// Stand-in for the CAPICOM type library's ICertificates interface (the provider's COM component is
// not available here): the collection a Store hands out.
namespace CAPICOM
{
    /// <summary>
    /// A 1-based collection of certificates; each item is an ICertificate2.
    /// </summary>
    public interface ICertificates
    {
        object this[int Index] { get; }

        int Count { get; }
    }
}
