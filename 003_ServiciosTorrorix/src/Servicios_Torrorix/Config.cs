/*
 * Keeps the service base address in one static field shared by all code.
 */
namespace Servicios_Torrorix
{
    public static class Config
    {
        /// <summary>
        /// The field is not readonly, so reassigning it changes the address every later reader
        /// sees.
        /// </summary>
        public static string URL = "http://alarmasrest.example/";
    }
}
