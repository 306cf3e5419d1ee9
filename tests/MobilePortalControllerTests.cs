/*
 * Runs the Web API in memory through an HttpServer built by WebApiConfig.Register and stands up a
 * one-shot HttpListener as the mobile portal, whose address each call passes in the "Url" request
 * header. StartPortal saves what the portal received into instance fields, and the tests check
 * them once the awaited response is back. The tests expect a form post when no authorization
 * header is sent and JSON carrying the token when one is, a wildcard CORS origin, and the portal's
 * answer or failure passed back to the caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Xunit;

namespace LORRAVEL.Extranet.WebApi.IntegracionMisiones.Tests
{
    public class MobilePortalControllerTests
    {
        /// <summary>
        /// The portal callback sets these while it handles its request, so they can be read once
        /// the awaited Post has returned. xUnit makes a new instance for each test, and a later
        /// portal in the same test overwrites them.
        /// </summary>
        string contentType, authorization, body;

        static HttpClient Client()
        {
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            return new HttpClient(new HttpServer(config));
        }

        /// <summary>
        /// Starts a mobile portal on 127.0.0.1 that records one request and answers it with the given status and text.
        /// </summary>
        string StartPortal(string answer, int status = 200)
        {
            // Binding port 0 makes the OS pick a free port; the listener is stopped so
            // HttpListener can take the same port under an http prefix.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/misiones/";
            free.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // The continuation runs for one context only, so each portal answers a single request
            // and then stops listening.
            listener.GetContextAsync().ContinueWith(t =>
            {
                contentType = t.Result.Request.ContentType;
                authorization = t.Result.Request.Headers["authorization"];
                // The body is read in full before the reply is written, so the captured text is
                // exactly what the controller sent.
                body = new StreamReader(t.Result.Request.InputStream).ReadToEnd();
                var bytes = Encoding.UTF8.GetBytes(answer);
                t.Result.Response.StatusCode = status;
                t.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                t.Result.Response.Close();
                listener.Stop();
            });
            return url;
        }

        static Task<HttpResponseMessage> Post(string url, string ssoToken)
        {
            // The localhost host is never dialled, because HttpServer handles the request in
            // memory. The space in "A 7" shows the encoding: a form post must carry it as "A+7".
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/Api/MobilePortal/CallMobilePortalPost")
            {
                Content = new StringContent("{\"mision\":\"M1\",\"agente\":\"A 7\"}", Encoding.UTF8, "application/json")
            };
            // Leaving out the Url header is how ErrorsAreAnswered reaches the missing-URL reply.
            if (url != null)
                request.Headers.Add("Url", url);
            if (ssoToken != null)
                request.Headers.Add("authorization", ssoToken);
            // Every call builds a new configuration and server, so no handler or route state
            // carries over between requests.
            return Client().SendAsync(request);
        }

        [Fact]
        public async Task WebApiTestWelcomesAnyOrigin()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/Api/MobilePortal/WebApiTest");
            // Any origin must be accepted, so the reply is expected to echo the wildcard "*"
            // rather than this origin.
            request.Headers.Add("Origin", "http://otro.example");
            var response = await Client().SendAsync(request);
            Assert.Equal("Welcome: Welcome To Web Api Misiones", await response.Content.ReadAsStringAsync());
            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
        }

        [Fact]
        public async Task WithoutAuthorizationPostsAForm()
        {
            // Status 201 and the folio show that the portal's JSON reaches the caller unchanged.
            var response = await Post(StartPortal("{\"folio\":15}"), null);
            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            Assert.Equal(15, (int)JObject.Parse(await response.Content.ReadAsStringAsync())["folio"]);
            Assert.Equal("application/x-www-form-urlencoded", contentType);
            Assert.Equal("mision=M1&agente=A+7", body);
            Assert.Null(authorization);
        }

        [Fact]
        public async Task WithAuthorizationPostsJson()
        {
            var response = await Post(StartPortal("{\"folio\":16}"), "Bearer sso-123");
            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            Assert.Equal(16, (int)JObject.Parse(await response.Content.ReadAsStringAsync())["folio"]);
            Assert.StartsWith("application/json", contentType);
            Assert.Equal("A 7", (string)JObject.Parse(body)["agente"]);
            Assert.Equal("Bearer sso-123", authorization);
        }

        [Fact]
        public async Task ErrorsAreAnswered()
        {
            var response = await Post(null, null);
            Assert.Equal("La URL no se encontro en el Header", await response.Content.ReadAsStringAsync());

            response = await Post(StartPortal("no es json"), null);
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            // The expected 500 body is whatever Json.NET reports when it parses the same text,
            // taken from a real parse here instead of a fixed string.
            var error = Assert.Throws<JsonReaderException>(() => JObject.Parse("no es json"));
            Assert.Equal(error.Message, await response.Content.ReadAsStringAsync());

            // A 400 from the portal must come back with its body for both paths, with no token
            // (form) and with a token (JSON).
            foreach (var ssoToken in new[] { null, "Bearer sso-123" })
            {
                response = await Post(StartPortal("{\"error\":\"caido\"}", 400), ssoToken);
                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                Assert.Equal("caido", (string)JObject.Parse(await response.Content.ReadAsStringAsync())["error"]);
            }
        }
    }
}
