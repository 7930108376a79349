namespace CYRIBEX.TransitAgent.Adapter.Enums
{
    /// <summary>
    /// HTTP method of a request; the values start at 1, so zero means unset.
    /// </summary>
    public enum RequestType
    {
        GET = 1,
        POST = 2
    }
}
