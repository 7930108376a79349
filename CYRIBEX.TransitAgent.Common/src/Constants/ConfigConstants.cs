namespace CYRIBEX.TransitAgent.Common.Constants
{
    /// <summary>
    /// Keys of the adapter settings that requests read and write; each string equals the key of the
    /// same name that the adapter's configuration loads.
    /// </summary>
    public static class ConfigConstants
    {
        public const string STATUS_REQUEST_PERIODS = "STATUS_REQUEST_PERIODS";
    }
}
