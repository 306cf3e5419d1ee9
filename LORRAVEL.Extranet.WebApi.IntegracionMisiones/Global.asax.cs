using System.Web;
using System.Web.Http;

namespace LORRAVEL.Extranet.WebApi.IntegracionMisiones
{
    /// <summary>
    /// The Web API application class
    /// </summary>
    /// <seealso cref="System.Web.HttpApplication" />
    public class WebApiApplication : System.Web.HttpApplication
    {
        /// <summary>
        /// Applications the start.
        /// </summary>
        protected void Application_Start()
        {
            // Runs Register once at startup and finalizes the configuration, so routes exist
            // before any request.
            GlobalConfiguration.Configure(WebApiConfig.Register);
		}
	}
}
