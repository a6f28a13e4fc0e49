/*
 * Holds a button's Id, name, code, counter and icon as settable properties, with no validation.
 */
namespace Servicios_Torrorix.Model
{
    public class BotonRest
    {
        public long Id { get; set; }
        public string Nombre { get; set; }

        public string Codigo { get; set; }

        /// <summary>
        /// Contador starts at zero until a value is assigned.
        /// </summary>
        public int Contador { get; set; }

        public string Icono { get; set; }

        public BotonRest()
        {

        }
    }
}
