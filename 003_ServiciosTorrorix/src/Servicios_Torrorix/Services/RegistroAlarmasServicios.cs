/*
 * Retrieves an account's alarm records from the RegistroAlarmas REST endpoint as a list of
 * RegistroAlarmaRest. It queries by URL-escaped company code, account and user, using a fresh
 * HttpClient on each call. A non-success status or any exception gives null rather than an empty
 * list, so an empty list comes only from a successful reply with no records.
 */
using Servicios_Torrorix.Model;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Servicios_Torrorix.Services
{
    public class RegistroAlarmasServicios
    {
        public HttpClient Client { get; set; }

        public string URL { get; set; }

        public RegistroAlarmasServicios()
        {
            URL = Config.URL + "api/RegistroAlarmas";
        }

        public async Task<List<RegistroAlarmaRest>> ObtenerRegistrosByCuenta(string codigoEmpresa, string cuenta, string usuario)
        {
            try
            {


                using (var client = new HttpClient())
                {
                    string url = URL + "?codigoEmpresa=" + Uri.EscapeDataString(codigoEmpresa) +"&cuenta=" + Uri.EscapeDataString(cuenta) +  "&usuario=" + Uri.EscapeDataString(usuario);
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
                    HttpResponseMessage response = await client.GetAsync(url);
                    var data = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        // A successful body of JSON null also returns null here, which callers
                        // cannot tell apart from a failed request.
                        List<RegistroAlarmaRest> datos = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RegistroAlarmaRest>>(data);
                        return datos;
                    }else
                    {
                        return null;
                    }
                }


            }catch(Exception e)
            {
                return null;
            }
        }
    }
}
