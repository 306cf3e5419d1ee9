/*
 * Hands the request to the data-access layer, creating a new IntegracionesMisionesDao on each call
 * and returning its task unchanged.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Web;

namespace LORRAVEL.Extranet.IntegracionMisiones.Rules
{
    public class IntegracionesMisionesBR
    {
        public System.Threading.Tasks.Task<HttpResponseMessage> SendUrl(string url, string sToken, JObject parametersJson, HttpRequestMessage apiRequest)
        {
            IntegracionesMisionesDao dao = new IntegracionesMisionesDao();
            return dao.SendUrl(url, sToken, parametersJson, apiRequest);
        }
    }
}
