/*
 * Carries an error message, the type of that message and a numeric code.
 */
namespace LORRAVEL.Extranet.IntegracionMisiones.Rules
{
    public class IntegracionMisionesDto
    {
        public string ErrorMessage { get; set; }
        public string TypeOfMessage { get; set; }
        public int Code { get; set; }
    }
}
