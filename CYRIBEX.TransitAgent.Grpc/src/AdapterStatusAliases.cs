/// <summary>
/// The names the gateway gives the states of <see cref="AdapterStatus"/> (config.proto). They stand
/// beside the generated enum instead of in config.proto, whose descriptor must stay as it is.
/// </summary>
public static class AdapterStatusAliases
{
    extension(AdapterStatus)
    {
        /// <summary>Running in configuration mode, waiting to be configured.</summary>
        public static AdapterStatus Configure => AdapterStatus.Pending;

        /// <summary>Configured and running.</summary>
        public static AdapterStatus Run => AdapterStatus.Running;

        /// <summary>Not reachable or failed to answer; its state is unknown.</summary>
        public static AdapterStatus Failure => AdapterStatus.Unknown;
    }
}
