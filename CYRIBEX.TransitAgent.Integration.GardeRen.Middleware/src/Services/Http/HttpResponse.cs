/*
 * Holds a response's header values and raw body bytes, returned whole by
 * GetFileWithAccessTokenAsync.
 */
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http
{
    public class HttpResponse
    {
        public IDictionary<string, IEnumerable<string>> Headers { get; set; }
        public byte[] Content { get; set; }
    }
}
