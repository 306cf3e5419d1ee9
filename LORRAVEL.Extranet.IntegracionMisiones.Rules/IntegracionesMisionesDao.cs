/*
 * Posts a JSON payload to a remote URL and turns the reply into a Web API response for the
 * caller's request. With a token, the handler uses a configured proxy and configured credentials,
 * and the payload goes out as a JSON body with the token in an authorization header. Without a
 * token, the JSON properties are sent as form-urlencoded fields and no proxy is set explicitly.
 * Errors are returned as a 500 response rather than thrown.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Web.Script.Serialization;

namespace LORRAVEL.Extranet.IntegracionMisiones.Rules
{
    internal class IntegracionesMisionesDao : ApiController
    {
        internal async System.Threading.Tasks.Task<HttpResponseMessage> SendUrl(string url, string sToken, JObject parametersJson, HttpRequestMessage apiRequest)
        {
            try
            {
                HttpResponseMessage responseMessage = new HttpResponseMessage();
                JObject vJson = new JObject();
                string sProxy = ConfigurationManager.AppSettings["ProxyURL"];
                string sUser = ConfigurationManager.AppSettings["User"];
                String sPwd = ConfigurationManager.AppSettings["Password"];
                NetworkCredential myNetworkCredential = null;
                WebProxy myProxy = null;
                // The proxy and its credentials are built only when a token is present; otherwise
                // both stay null.
                if (!(string.IsNullOrEmpty(sToken)))
                {
                     myNetworkCredential = new NetworkCredential( sUser, sPwd);
                     // The false argument stops requests to local addresses from bypassing the
                     // proxy.
                     myProxy = new WebProxy(sProxy,false);
                    myProxy.UseDefaultCredentials = false;
                    myProxy.Credentials = myNetworkCredential;
                }
                HttpClientHandler httpClientHandler = new HttpClientHandler
                {
                 Proxy = myProxy,
                 PreAuthenticate = true,                
                 UseDefaultCredentials = false,
                };

                using var client = new HttpClient(httpClientHandler);
                if (string.IsNullOrEmpty(sToken))
                {
                    // Each property is read as a string, so {"a":"1","b":"x"} is sent as a=1&b=x.
                    // A payload that does not fit this shape fails here and ends in the catch
                    // block.
                    var jsonParameters = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(parametersJson.ToString());
                    var values = new List<KeyValuePair<string, string>>();
                    foreach (var pair in jsonParameters)
                    {
                        values.Add(pair);
                    }
                    HttpContent content = new FormUrlEncodedContent(values);
                    responseMessage = await client.PostAsync(url, content);
                    if (responseMessage.Content != null)
                    {
                        var jsonString = await responseMessage.Content.ReadAsStringAsync();
                        vJson = JObject.Parse(jsonString);
                        // Any success code, such as 200, is reported as 201 Created, and other
                        // codes pass through with the parsed body. The reply must be JSON object
                        // text, or JObject.Parse throws.
                        responseMessage = apiRequest.CreateResponse(responseMessage.IsSuccessStatusCode ? HttpStatusCode.Created : responseMessage.StatusCode, vJson);
                    }
                }
                else {
                    var httpContent = new StringContent(parametersJson.ToString(), Encoding.UTF8, "application/json");
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    // sToken is sent as the whole header value, so any scheme prefix must already
                    // be part of it.
                    client.DefaultRequestHeaders.Add("authorization", sToken);
                    responseMessage = await client.PostAsync(url, httpContent);
                    if (responseMessage.Content != null)
                    {
                        var jsonString = await responseMessage.Content.ReadAsStringAsync();
                        vJson = JObject.Parse(jsonString);
                        responseMessage = apiRequest.CreateResponse(responseMessage.IsSuccessStatusCode ? HttpStatusCode.Created : responseMessage.StatusCode, vJson);
                    }
                }
                // If the reply has no content, the remote response is returned as it is rather
                // than rebuilt from apiRequest.
                return responseMessage;
            }
            catch (Exception ex)
            {
                return new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent(ex.Message) };
            }
        }
    }
}
