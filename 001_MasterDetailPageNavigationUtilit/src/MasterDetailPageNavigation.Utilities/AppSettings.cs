/*
 * Four public string constants, each holding its own name with the Key suffix dropped.
 */
namespace MasterDetailPageNavigation.Utilities
{
    public static class AppSettings
    {
        public const string EmpresaKey = "Empresa";
        public const string CuentaKey = "Cuenta";
        public const string UsuarioKey = "Usuario";
        public const string ClaveKey = "Clave";
    }
}
