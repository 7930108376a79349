/*
 * Parsed command-line options; optional -p or --configPath names the settings file.
 */
using CommandLine;

namespace CYRIBEX.TransitAgent.Adapter.CommandLine
{
    public class CommandLineOptions
    {
        [Option('p', "configPath", Required = false, HelpText = "Config path.")]
        public string? ConfigPath { get; set; }
    }
}
