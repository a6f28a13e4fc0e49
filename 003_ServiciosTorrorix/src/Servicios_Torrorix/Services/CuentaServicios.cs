/*
 * Validates an account login and reads account data from the Cuentas REST endpoint, both by GET
 * queries built from URL-escaped company code, account and user. validarCuenta also sends the
 * password and returns the company as EmpresaRest, appending each step to the Log property so a
 * caller can read the trace after awaiting. obtenerDatosCuenta returns the account as CuentaRest.
 * Both return null on a non-success status or on any exception.
 */
using Newtonsoft.Json;
using Servicios_Torrorix.Model;
using System;
using System.Threading.Tasks;
using System.Net.Http;

namespace Servicios_Torrorix.Services
{
    public class CuentaServicios
    {
        public System.Net.Http.HttpClient Client { get; set; }

        public string URL { get; set; }

        public CuentaServicios()
        {
            URL = Config.URL + "api/Cuentas";
        }

        /// <summary>
        /// Holds the trace of the latest validarCuenta call. It is overwritten at the start of each
        /// call and then only appended to. obtenerDatosCuenta never writes it.
        /// </summary>
        public string Log { get; set; }

        public async Task<EmpresaRest> validarCuenta(string codigoEmpresa, string cuenta, string usuario, string contraseña)
        {
            try
            {


                using (var client = new HttpClient())
                {
                    // This assignment replaces any earlier trace. Neither this text nor the URL
                    // logged below contains the password; **** is shown in its place.
                    Log = "Voy a loguear con los siguientes datos: " + codigoEmpresa + "," + cuenta + ",usuariocontraseña";
                    string url = URL + "?codigoEmpresa=" + Uri.EscapeDataString(codigoEmpresa) +"&cuenta=" + Uri.EscapeDataString(cuenta) + "&usuario=" + Uri.EscapeDataString(usuario)+"&contraseña="+Uri.EscapeDataString(contraseña);
                    // The logged URL uses the raw, unescaped values, so it can differ from the one
                    // sent: a user "a b" appears as "a b" here, while the request carries "a%20b".
                    Log = Log + ".La url es: " + URL + "?codigoEmpresa=" + codigoEmpresa + "&cuenta=" + cuenta + "&usuario=" + usuario + "&contraseña=****" + ". Voy a intentar obtener los datos";
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
                    HttpResponseMessage response = await client.GetAsync(url);
                    if (response == null)
                    {
                        Log = Log + ".La respuesta es nula";
                    }
                    var data = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        Log = Log + ".La respuesta no es nula. Voy a deserializar la información.";
                        // A successful body of JSON null deserializes to null. That is logged as a
                        // failed deserialization and returned as null, the same result as an
                        // error.
                        EmpresaRest datos = JsonConvert.DeserializeObject<EmpresaRest>(data);
                        if (datos != null)
                        {
                            Log = Log + ".Pude deserializar bien.";
                        }else
                        {
                            Log = Log + ".No pude deserializar bien.";
                        }
                        return datos;
                    }
                    else
                    {
                        Log = Log + ".La respuesta  es nula.";
                        return null;
                    }
                }

            }catch(Exception Ex)
            {
                // Exceptions from the request, from escaping a null argument, or from malformed
                // JSON are caught here. The message is appended to Log and null is returned.
                Log = Log + ".Se me fue por el catch del servicio." + Ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Sends the same query as validarCuenta without the password. Any non-success status falls
        /// out of the using block to the null return below.
        /// </summary>
        public async Task<CuentaRest> obtenerDatosCuenta(string codigoEmpresa, string cuenta, string usuario)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    string url = URL + "?codigoEmpresa=" + Uri.EscapeDataString(codigoEmpresa) + "&cuenta=" + Uri.EscapeDataString(cuenta) + "&usuario=" + Uri.EscapeDataString(usuario);
                    client.DefaultRequestHeaders.Accept.TryParseAdd("application/json");
                    HttpResponseMessage response = await client.GetAsync(url);
                    var data = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        CuentaRest datos = JsonConvert.DeserializeObject<CuentaRest>(data);
                        return datos;
                    }
                }
                return null;


            }catch(Exception E)
            {
                return null;
            }
        }
    }
}
