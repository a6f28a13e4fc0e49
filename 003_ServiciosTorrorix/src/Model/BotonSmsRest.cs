/*
 * Holds an SMS button's phone number, message text and position, all settable and unchecked.
 */
namespace Servicios_Torrorix.Model
{
    public class BotonSmsRest
    {
        public long Id { get; set; }

        public string NumeroTelefonico { get; set; }

        public string Mensaje { get; set; }

        /// <summary>
        /// Posicion is a short, so a position must fit between -32768 and 32767.
        /// </summary>
        public short Posicion { get; set; }

        public BotonSmsRest()
        {

        }
    }
}
