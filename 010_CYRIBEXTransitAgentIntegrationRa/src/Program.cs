using CYRIBEX.TransitAgent.Adapter;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware;

return await App.RunAsync(new AdapterFactory(), args);
