/*
 * Holds two sets of numeric result codes: a general status and login outcomes.
 */
using System.Web;

namespace LORRAVEL.Extranet.IntegracionMisiones.Rules
{
    public class RegularEnums
    {
        public enum ErrorEnums
        {
            Error = 0,
            Success = 1,
            Unknown = 2,
           
        }

        /// <summary>
        /// The values are explicit and out of declaration order, so compare them by number.
        /// </summary>
        public enum ErrorsLogin
        {
            Exito = 1,
            UsuarioVacio = 3,
            HoraVacia = 6,
            HoraFormatoIncorrecto = 5,
            HoraIncorrecta = 4,
            HashVacio = 8,
            HashIncorrecto = 7,
            ErrorDesconocido = 99,
        }
    }
}
