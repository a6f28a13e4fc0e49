/*
 * Counts down a number of minutes on screen, then sends the button's event code through
 * ConectorServer and returns to the root page. The timer callback and DetenerTimer share
 * _timerActivo: once it is 1, the next tick returns false and ends the timer without an alert.
 */
using MasterDetailPageNavigation.Logic;
using Servicios_Torrorix.Model;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace MasterDetailPageNavigation.XAML
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimerPage : ContentPage
    {

        /// <summary>
        /// Static, so every TimerPage shares it; assigned after IniciarTimer, before the first tick
        /// one second later.
        /// </summary>
        private static BotonRest _boton;
        private int _timerActivo;

        
        ConectorServer conector = new ConectorServer();
        
        public TimerPage(string tiempo, BotonRest boton)
        {
            InitializeComponent();
            BindingContext = this;


            InicializarConector();
            AsignarComandoToBoton();

            IniciarTimer(tiempo);

            _boton = boton;

            
        }

        private void IniciarTimer( string tiempo)
        {
            try
            {
                DateTime temporizador = new DateTime();
                // A default DateTime is midnight of day one, so tiempo 5 gives 00:05:00; 1440
                // wraps to 00:00:00 and fires on the first tick.
                temporizador = temporizador.AddMinutes(Convert.ToInt32(tiempo));

                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    if (_timerActivo != 0) return false;
                    // Checked before decrementing, so the alert fires one tick after the label
                    // shows 00:00:00.
                    if (temporizador.Hour == 0 && temporizador.Minute == 0 && temporizador.Second == 0 && _timerActivo == 0)
                    {
                        EnviarAlerta();
                        return false;
                    }

                    // Exceptions here are swallowed, so the timer keeps ticking.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            temporizador = temporizador.AddSeconds(-1);
                            lblTimer.Text = temporizador.ToString("HH:mm:ss");

                        }
                        catch
                        {

                        }
                    });
                    return true;
                });

            }
            catch (Exception)
            {

                throw;
            }
           
        }

        private async void EnviarAlerta()
        {
            try
            {

                // enviarAlerta is synchronous, so up to ten seconds of waiting for the reply comes
                // before the success dialog.
                conector.Evento = _boton.Codigo;
                conector.enviarAlerta();

                await DisplayAlert("Éxito", "Alerta Enviada", "OK");
                await Navigation.PopToRootAsync();
            }
            catch (Exception e)
            {
                await DisplayAlert("Error", "Ocurrió un error enviando alerta.", "OK");
            }
        }
    

        public void InicializarConector()
        {
            // Not awaited: Server and Port arrive later, the other fields right away.
            conector.setearServerAndPuerto();
            conector.Empresa = ConfiguracionesAPP.Empresa;
            conector.Cuenta = ConfiguracionesAPP.Cuenta;
            conector.Usuario = ConfiguracionesAPP.Usuario;
            conector.Clave = ConfiguracionesAPP.Clave;
        }
        public void AsignarComandoToBoton()
        {
            Command command = new Command(async () =>
            {
                await DetenerTimer();
            });
            LongPressedEffect.SetCommand(btnStopTimer, command);
        }

        public async Task DetenerTimer()
        {
            _timerActivo = 1;
            await Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Returning true consumes the back press, so the page stays until the timer is stopped.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            DisplayAlert("Atención", "Debe detener la alarma", "OK");
            return true;
        }
   
    }
}
