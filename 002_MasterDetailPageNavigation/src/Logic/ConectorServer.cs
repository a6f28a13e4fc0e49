/*
 * Builds a comma-separated alert string, sends it as one ASCII UDP datagram to Server:Port and
 * waits for one reply. enviarAlerta chains generarMensaje and EnviarMensaje. Failures pass through
 * Error: EnviarMensaje stores the exception message and returns null, which enviarAlerta rethrows
 * as an Exception carrying that text.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
namespace MasterDetailPageNavigation.Logic
{
    public class ConectorServer
    {
        public string Empresa { get; set; }
        public string Cuenta { get; set; }
        public string Usuario { get; set; }
        public string Clave { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string Evento { get; set; }
        /// <summary>
        /// Last failure message, written by EnviarMensaje and setearServerAndPuerto and read by
        /// enviarAlerta.
        /// </summary>
        public string Error { get; set; }

        public void enviarAlerta ()
        {
            try
            {
                string message = generarMensaje();
                // A null reply means the send or receive failed and Error already holds the
                // reason.
                if (EnviarMensaje(message) == null)
                    throw new Exception(Error);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string generarMensaje()
        {
            try
            {
                string Time=DateTime.Now.ToString("HH:mm");

                // Cuenta appears twice, once as its own field and once prefixed to the unseparated
                // block with 181, Evento, 00 and Usuario.
                string mensaje = "$B" + "," + Cuenta + ","+ "ack" +","+Time+ "," + "01" + "," + Cuenta +
                    "181" + Evento +"00"+ Usuario+"," + "8" + "," + "0" + "," + "0" + "," 
                    + Clave + "," + "10" + "," + "4_4.3" + ",$E";
                return mensaje;

            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public string EnviarMensaje(string mensaje)
        {
            // The socket binds locally to the same port number it sends to.
            UdpClient udpClient = new UdpClient(Port);
            try
            {
                // Receive waits at most ten seconds; on timeout it throws, so the catch sets Error
                // and returns null.
                udpClient.Client.ReceiveTimeout = 10000;
                udpClient.Connect(Server, Port);
                Byte[] sendBytes = Encoding.ASCII.GetBytes(mensaje);

                udpClient.Send(sendBytes, sendBytes.Length);

                //IPEndPoint object will allow us to read datagrams sent from any source.
                IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
                Byte[] receiveBytes = udpClient.Receive(ref RemoteIpEndPoint);
                string returnData = Encoding.ASCII.GetString(receiveBytes);

                Console.WriteLine("This is the message you received " + returnData);
                Console.WriteLine("This message was sent from " + RemoteIpEndPoint.Address.ToString() + " on their port number " + RemoteIpEndPoint.Port.ToString());
                udpClient.Close();
                return returnData;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                Error = e.Message;
                udpClient.Close();
                return null;
            }
        }
        /// <summary>
        /// The caller regains control at the first await; Server and Port change only after a
        /// non-null lookup result, and a failure only sets Error.
        /// </summary>
        public async void setearServerAndPuerto()
        {
            try
            {
                var result = await new Servicios_Torrorix.Services.CuentaServicios().obtenerDatosCuenta(ConfiguracionesAPP.Empresa, ConfiguracionesAPP.Cuenta, ConfiguracionesAPP.Usuario);

                if (result != null)
                {
                    Server = result.Server;
                    this.Port = Convert.ToInt32(result.Puerto);
                }
            }
            catch (Exception e)
            {
                Error = e.Message;
            }
        }
    }
}
