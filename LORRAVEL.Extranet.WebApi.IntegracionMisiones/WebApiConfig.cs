using System.Web.Http;
using System.Net.Http.Headers;
using System.Web.Http.Cors;

namespace LORRAVEL.Extranet.WebApi.IntegracionMisiones
{
    /// <summary>
    /// The Web API config class
    /// </summary>
    public static class WebApiConfig
    {
        /// <summary>
        /// Registers the specified configuration.
        /// </summary>
        /// <param name="config">The configuration.</param>
        public static void Register(HttpConfiguration config)
        {
			// Mappeamos Todas los EndPoints que manejan la logica de negocio
			var configuracionCorsEndpot = new EnableCorsAttribute("*", "*", "*");
			// Global default: any origin, header and method, unless a controller or action sets
			// its own CORS policy.
			config.EnableCors(configuracionCorsEndpot);
            // Attribute routes are added before the conventional api/{controller}/{id} route, so
            // they are matched first.
            config.MapHttpAttributeRoutes();

            //Configuacion de los EndPoints de manejo de logica de la aplicacion
            config.Routes.MapHttpRoute(name: "DefaultApi", 
                routeTemplate: "api/{controller}/{id}", 
                defaults: new {id = RouteParameter.Optional}
                );

			//Configuracion para el envio del resultado en Formato Json
			config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
        }
    }
}
