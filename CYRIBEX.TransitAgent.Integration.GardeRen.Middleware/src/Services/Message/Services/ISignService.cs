/*
 * Builds, from one request message entity, the structured fields that the signing post overloads
 * of IHttpClient and IApiClient accept.
 */
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Services
{
    public interface ISignService
    {
        ICollection<IStructuredField> PrepareSignFields(RequestMessageEntity requestMessage);
    }
}
