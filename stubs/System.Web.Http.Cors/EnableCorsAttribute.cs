// Stand-in for the package Microsoft.AspNet.WebApi.Cors, which the NuGet registry here does not serve:
// only the members that WebApiConfig calls, doing the CORS work in a message handler.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace System.Web.Http.Cors
{
    public class EnableCorsAttribute : Attribute
    {
        readonly string origins, headers, methods;

        /// <summary>
        /// Null or empty origins are accepted here without a check, where the Web API class throws
        /// ArgumentException; a null list only fails later, inside Allows, once a request with an
        /// Origin header arrives.
        /// </summary>
        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            this.origins = origins;
            this.headers = headers;
            this.methods = methods;
        }

        static bool Allows(string list, string value)
        {
            return list == "*" || list.Split(',').Any(v => string.Equals(v.Trim(), value.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        static string Header(HttpRequestMessage request, string name)
        {
            return request.Headers.Contains(name) ? string.Join(",", request.Headers.GetValues(name)) : null;
        }

        internal async Task<HttpResponseMessage> Apply(HttpRequestMessage request, Func<Task<HttpResponseMessage>> next)
        {
            string origin = Header(request, "Origin");
            if (origin == null || !Allows(origins, origin))
                return await next();
            string method = Header(request, "Access-Control-Request-Method");
            HttpResponseMessage response;
            if (request.Method == HttpMethod.Options && method != null)
            {
                string requested = Header(request, "Access-Control-Request-Headers") ?? "";
                if (!Allows(methods, method) || requested.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Any(h => !Allows(headers, h)))
                    return new HttpResponseMessage(HttpStatusCode.BadRequest);
                response = new HttpResponseMessage(HttpStatusCode.OK);
                response.Headers.Add("Access-Control-Allow-Methods", method);
                if (requested != "")
                    response.Headers.Add("Access-Control-Allow-Headers", requested);
            }
            else
            {
                response = await next();
            }
            response.Headers.Add("Access-Control-Allow-Origin", origins == "*" ? "*" : origin);
            return response;
        }
    }

    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration, EnableCorsAttribute policy)
        {
            httpConfiguration.MessageHandlers.Add(new CorsMessageHandler { Policy = policy });
        }

        class CorsMessageHandler : DelegatingHandler
        {
            internal EnableCorsAttribute Policy;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                return Policy.Apply(request, () => base.SendAsync(request, cancellationToken));
            }
        }
    }
}
