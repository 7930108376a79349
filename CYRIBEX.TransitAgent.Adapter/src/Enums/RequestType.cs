namespace CYRIBEX.TransitAgent.Adapter.Enums
{
    /// <summary>
    /// HTTP method of a request; the values start at 1, so zero means unset.
    /// </summary>
    public enum RequestType
    {
        GET = 1,
        POST = 2,

        // Names the bank adapters use, added after the existing numbers.
        Get = 3,
        Post = 4,
        Query = 5,
        Command = 6
    }
}
