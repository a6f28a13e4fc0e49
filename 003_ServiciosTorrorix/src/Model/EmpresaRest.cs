/*
 * Holds a company's int Id, code, name, image string and phone number as plain settable
 * properties.
 */
namespace Servicios_Torrorix.Model
{
    public class EmpresaRest
    {
        public int Id { get; set; }

        public string Codigo { get; set; }

        public string Empresa { get; set; }

        public string Imagen { get; set; }

        public string Telefono { get; set; }

        public EmpresaRest()
        {

        }
    }
}
