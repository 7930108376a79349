using CYRIBEX.TransitAgent.Adapter;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware;

return await App.RunAsync(new AdapterFactory(), args);
