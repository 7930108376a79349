/*
 * Runs the adapter through App.RunAsync with an AdapterFactory; its result becomes the exit code.
 */
using CYRIBEX.TransitAgent.Adapter;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware
{
    internal static class Program
    {
        private static Task<int> Main(string[] args) => App.RunAsync(new AdapterFactory(), args);
    }
}
