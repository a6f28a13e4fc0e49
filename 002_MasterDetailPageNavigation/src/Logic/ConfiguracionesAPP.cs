/*
 * Keeps six static strings shared across the whole process; they stay null until the first
 * instance is constructed.
 */
namespace MasterDetailPageNavigation.Logic
{
    public class ConfiguracionesAPP
    {
        public static string Empresa { get; set; }
        public static string Cuenta { get; set; }
        public static string Usuario { get; set; }
        public static string Clave { get; set; }
        public static string Imagen { get; set; }
        public static string Telefono { get; set; }

        /// <summary>
        /// Each construction resets all six shared values to empty, discarding whatever other code
        /// stored there.
        /// </summary>
        public ConfiguracionesAPP()
        {
            Empresa = string.Empty;
            Cuenta = string.Empty;
            Usuario = string.Empty;
            Clave = string.Empty;
            Imagen = string.Empty;
            Telefono = string.Empty;
        }
    }
}
