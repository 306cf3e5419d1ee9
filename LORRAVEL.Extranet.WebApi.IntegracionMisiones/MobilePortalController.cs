/*
 * Forwards a posted JSON body to IntegracionesMisionesBR.SendUrl, taking the target URL from a
 * required "Url" header and an optional "authorization" header. A GET endpoint returns fixed
 * welcome text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

using LORRAVEL.Extranet.IntegracionMisiones.Rules;

namespace LORRAVEL.Extranet.WebApi.IntegracionMisiones
{
	public class MobilePortalController : ApiController
	{
        [System.Web.Http.HttpPost]
		[System.Web.Http.Route("Api/MobilePortal/CallMobilePortalPost")]
		public async Task<HttpResponseMessage> CallMobilePortalPost([FromBody]JObject parametersJson)
		{
			try
			{
				var urlRequest = string.Empty;
				var ssoToken = string.Empty;

				if (Request.Headers.Contains("Url"))
				{
                    // If the header occurs more than once, only its first value is used.
                    urlRequest = Request.Headers.GetValues("Url").First();
                }
                else
				{
					// Without a Url header the request ends here with status 400 and nothing is
					// forwarded.
					return new HttpResponseMessage(System.Net.HttpStatusCode.BadRequest) { Content = new StringContent("La URL no se encontro en el Header") };
				}

				// A missing authorization header is allowed, and ssoToken then stays empty.
				if (Request.Headers.Contains("authorization"))
				{
					ssoToken = Request.Headers.GetValues("authorization").First();
				}
				return await new IntegracionesMisionesBR().SendUrl(urlRequest, ssoToken, parametersJson, Request);
			}
			catch (Exception Ex)
			{
				// The braces are doubled so Format writes literal ones; a message "x" yields
				// {Error:x}.
				string jsonError = string.Format("{{Error:{0}}}", Ex.Message);
				// No status is set, so the error response keeps the default 200.
				return new HttpResponseMessage() { Content = new StringContent(jsonError) };
			}
		}

		[System.Web.Http.HttpGet]
		[System.Web.Http.Route("Api/MobilePortal/WebApiTest")]
		public HttpResponseMessage WebApiTest()
		{
			var sOfaMessage = "Welcome: Welcome To Web Api Misiones";
			return new HttpResponseMessage() { Content = new StringContent(sOfaMessage) };
		}
	}
}
