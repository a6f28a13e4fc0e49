/*
 * Fetches an account's SMS buttons from a REST endpoint as a list of BotonSmsRest, querying by
 * URL-escaped company code, account and user. Unlike the alarm-button lookup, failures return an
 * empty list instead of null, so callers can loop over the result without a null check on error.
 */
using Newtonsoft.Json;
using Servicios_Torrorix.Model;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Servicios_Torrorix.Services
{
    public class BotonSmsServicios
    {
        public HttpClient Client { get; set; }

        public string URL { get; set; }

        public BotonSmsServicios()
        {
            URL = Config.URL + "api/BotonesSms";
        }

        public async Task<List<BotonSmsRest>> ObtenerBotonesSmsByCuenta(string codigoEmpresa, string cuenta, string usuario)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    string url = URL + "?codigoEmpresa=" + Uri.EscapeDataString(codigoEmpresa) +"&cuenta=" + Uri.EscapeDataString(cuenta) + "&usuario=" +Uri.EscapeDataString(usuario);
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
                    HttpResponseMessage response = await client.GetAsync(url);
                    var data = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        List<BotonSmsRest> datos = JsonConvert.DeserializeObject<List<BotonSmsRest>>(data);
                        return datos;
                    }
                    else
                    {
                        // A non-success status, such as 404, gives an empty list. Only a
                        // successful body can give null, when it deserializes to JSON null.
                        return new List<BotonSmsRest>();
                    }
                }


            }
            catch (Exception e)
            {
                // Network errors, a null argument rejected by Uri.EscapeDataString and malformed
                // JSON all end here and also give an empty list.
                return new List<BotonSmsRest>();
            }
        }
    }

}
