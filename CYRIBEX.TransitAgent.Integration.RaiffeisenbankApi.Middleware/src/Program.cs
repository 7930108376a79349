using CYRIBEX.TransitAgent.Adapter;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware;

public static class Program
{
    public static Task<int> Main(string[] args) => App.RunAsync(new AdapterFactory(), args);
}
