using CYRIBEX.TransitAgent.Adapter;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware;

return await App.RunAsync(new AdapterFactory(), args);
