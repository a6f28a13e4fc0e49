/*
 * Looks up a company by its code at the Empresas REST endpoint and returns it as EmpresaRest. It
 * returns null when the status is not success or when any exception is thrown, including the
 * ArgumentNullException that Uri.EscapeDataString raises for a null code.
 */
using Servicios_Torrorix.Model;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Servicios_Torrorix.Services
{
    public class EmpresaServicios
    {
        public HttpClient Client { get; set; }

        public string URL { get; set; }

        public EmpresaServicios()
        {
            URL = Config.URL + "api/Empresas";
        }

        public async Task<EmpresaRest> ObtenerDatosEmpresaByCodigo(string codigo)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // The code is the only query value. It is escaped so that characters such as &
                    // or spaces cannot split the query: "A&B" is sent as "A%26B".
                    string url = URL + "?codigo=" + Uri.EscapeDataString(codigo);
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
                    HttpResponseMessage response = await client.GetAsync(url);
                    var data = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        EmpresaRest datos = Newtonsoft.Json.JsonConvert.DeserializeObject<EmpresaRest>(data);
                        return datos;
                    }
                    else
                    {
                        return null;
                    }
                }


            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
