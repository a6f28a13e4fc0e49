/*
 * A tabbed page whose buttons are built at runtime from server data and mostly fire on a long
 * press. On construction it sets a logo and requests alarm buttons and SMS buttons from services
 * keyed by the company, account and user in ConfiguracionesAPP. It also adds a fixed call button
 * and copies the same settings, plus the password, into a shared connector used to send alerts. A
 * long-pressed alarm button either opens SetTimerPage or sends its code through the connector, and
 * an SMS button sends a text message. Each time the selected tab changes, the triggered-alarm
 * records are fetched again and listed.
 */
namespace MasterDetailPageNavigation
{
    using MasterDetailPageNavigation.Logic;
    using MasterDetailPageNavigation.Utilities.Impl;
    using MasterDetailPageNavigation.Utilities.Interfaces;
    using MasterDetailPageNavigation.XAML;
    using Servicios_Torrorix.Model;
    using Servicios_Torrorix.Services;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertTPage : TabbedPage
    {
        #region Atributos privados.
        /// <summary>
        /// Shared by every alarm button; EnviarAlerta overwrites its Evento before each send, so it
        /// holds the code of the last button pressed.
        /// </summary>
        private ConectorServer conector = new ConectorServer();
        /// <summary>
        /// Reused for every record refresh triggered by a tab change.
        /// </summary>
        private RegistroAlarmasServicios servicioRegistroAlarmas = new RegistroAlarmasServicios();
        #endregion

        #region Constructor.
        public AlertTPage()
        {
            this.InitializeComponent();
            this.BindingContext = this;
            this.CargarImagenLogo();
            this.CargarBotones();
            this.InicializarConector();
            // The constructor itself never calls CargarRegistrosAlarmasDisparadas, so records are
            // fetched only once the selected tab changes.
            this.CurrentPageChanged += this.CargarRegistrosAlarmasDisparadas;
        }
        #endregion

        #region Métodos privados.
        private void CargarBotones()
        {
            this.IsBusy = false;
            // Both loaders are async void and return at their first await, so the final IsBusy =
            // true runs before any button arrives; AgregarBotonesAlarma and AgregarBotonesSms
            // clear IsBusy when their lists are added.
            this.CargarBotonesAlarma();
            this.CargarBotonesSms();
            this.CargarBotonLlamada();
            this.IsBusy = true;
        }

        public void CargarImagenLogo()
        {
            this.ImageLogo.Source = ConfiguracionesAPP.Imagen;
        }

        public async void CargarBotonesAlarma()
        {
            try
            {
                this.IsBusy = true;
                BotonServicios _servicio = new BotonServicios();
                // A null result adds no buttons and shows no message.
                List<BotonRest> botones = await _servicio.ObtenerBotonesAlarmaByCuenta(
                    ConfiguracionesAPP.Empresa, ConfiguracionesAPP.Cuenta, ConfiguracionesAPP.Usuario);

                if (botones != null)
                {
                    this.AgregarBotonesAlarma(botones);
                }                
            }
            catch (Exception ex)
            {
                // Any exception from the request or from building the buttons ends here with a
                // generic message; the exception itself is not shown.
                await DisplayAlert("Error", "Ocurrió un error cargando botones en pantalla.", "OK");
            }
        }

        private async void CargarBotonesSms()
        {
            this.IsBusy = true;

            BotonSmsServicios _servicio = new BotonSmsServicios();
            List<BotonSmsRest> botonesSms = await _servicio.ObtenerBotonesSmsByCuenta(
                ConfiguracionesAPP.Empresa, ConfiguracionesAPP.Cuenta, ConfiguracionesAPP.Usuario);

            // IsBusy is cleared by AgregarBotonesSms, so it is cleared only when the service
            // returns a list.
            if (botonesSms != null)
            {
                this.AgregarBotonesSms(botonesSms);
            }
        }

        private void AgregarBotonesSms(List<BotonSmsRest> botonesSms)
        {
            foreach (BotonSmsRest botonSms in botonesSms)
            {
                string imagen = this.ObtenerImagenBotonSms(botonSms);

                Button boton = new Button()
                {
                    TextColor = Color.FromHex("#FFFFFA"),
                    BackgroundColor = Color.FromHex("#A1A194"),
                    BorderColor = Color.FromHex("#FF6600"),
                    BorderWidth = 3,
                    BorderRadius = 100,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Image = imagen,
                    WidthRequest = 65
                };

                // The action is attached through LongPressedEffect.SetCommand rather than Clicked,
                // so it fires on a long press.
                boton.Effects.Add(Effect.Resolve("MasterDetailPageNavigation.LongPressedEffect"));

                // foreach gives each iteration its own botonSms, so every button's command sends
                // its own number and message.
                Command command = new Command(async () => await EnviarSms(botonSms));
                LongPressedEffect.SetCommand(boton, command);

                // Posicion is used as the grid column in row 0, and column 0 holds the call
                // button. For example, Posicion 2 places the button in column 2 with
                // SmsDesactivate.png.
                this.GridBotonesSmsAndLlamada.Children.Add(boton, botonSms.Posicion, 0);
            }

            this.IsBusy = false;
        }

        private string ObtenerImagenBotonSms(BotonSmsRest botonSms)
        {
            try
            {
                // Position 1 maps to SmsActivate.png and position 2 to SmsDesactivate.png; any
                // other position gets an empty image name.
                if (botonSms.Posicion == 1)
                {
                    return "SmsActivate.png";
                } 
                else if (botonSms.Posicion == 2)
                {
                    return "SmsDesactivate.png";
                }

                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        public void InicializarConector()
        {
            // Server and port are set first, then the account values from ConfiguracionesAPP are
            // copied in.
            this.conector.setearServerAndPuerto();
            this.conector.Empresa = ConfiguracionesAPP.Empresa;
            this.conector.Cuenta = ConfiguracionesAPP.Cuenta;
            this.conector.Usuario = ConfiguracionesAPP.Usuario;
            this.conector.Clave = ConfiguracionesAPP.Clave;
        }

        public void AgregarBotonesAlarma(List<BotonRest> botones)
        {
            foreach (BotonRest boton in botones)
            {
                Button botonAlarma = new Button()
                {
                    Text = boton.Nombre,
                    TextColor = Color.FromHex("#FFFFFA"),
                    BackgroundColor = Color.FromHex("#A1A194"),
                    BorderColor = Color.FromHex("#FF6600"),
                    BorderWidth = 3,
                    BorderRadius = 80,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Image = boton.Icono,
                    WidthRequest = 200,
                    HeightRequest = 55
                };

                botonAlarma.Effects.Add(Effect.Resolve("MasterDetailPageNavigation.LongPressedEffect"));

                // Each command captures its own boton, so the long press acts on the button it was
                // attached to.
                Command command = new Command(async () => await this.EjecutarEventoBoton(boton));
                LongPressedEffect.SetCommand(botonAlarma, command);

                // Alarm buttons are stacked in the order the service returned them.
                this.listaBotones.Children.Add(botonAlarma);
            }

            this.IsBusy = false;
        }

        private async Task EjecutarEventoBoton(BotonRest boton)
        {
            // A positive counter, for example 10, pushes SetTimerPage with the button. Zero or a
            // negative value sends the alert at once.
            if (boton.Contador > 0)
            {
                SetTimerPage page = new SetTimerPage(boton);
                await Navigation.PushAsync(page, true);
            }
            else
            {
                // EnviarAlerta is async void and not awaited, so this method completes before its
                // dialog is shown.
                this.EnviarAlerta(boton.Codigo);
            }
        }

        private async void EnviarAlerta(string evento)
        {
            try
            {
                this.conector.Evento = evento;
                // The success dialog appears only if enviarAlerta returns without throwing.
                this.conector.enviarAlerta();
                await DisplayAlert("Éxito", "Alerta Enviada", "OK");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Ocurrió un error enviando alerta.", "OK");
            }            
        }

        /// <summary>
        /// Ejecuto Llamada Telefónica.
        /// </summary>
        public void HacerLlamada()
        {
            try
            {
                if (!string.IsNullOrEmpty(ConfiguracionesAPP.Telefono))
                {
                    // The call is opened through a tel: URI built from the configured phone; a
                    // null or empty number shows a notice instead.
                    Device.OpenUri(new Uri($"tel:{ConfiguracionesAPP.Telefono}"));
                }
                else
                {
                    // Not awaited because the method is synchronous; the dialog is shown without
                    // waiting for it to close.
                    DisplayAlert("Atención", "La empresa no posee un número de Teléfono cargado.", "OK");
                }                
            }
            catch (Exception)
            {                
                DisplayAlert("Error", "Ocurrió un error realizando la llamada.", "OK");
            }
        }

        /// <summary>
        /// Event-handler signature that delegates to the parameterless overload.
        /// </summary>
        public void HacerLlamada(object sender, EventArgs e)
        {
            this.HacerLlamada();
        }

        public async void CargarRegistrosAlarmasDisparadas(object sender, EventArgs e)
        {
            try
            {
                this.IsBusy = true;
                List<RegistroAlarmaRest> lista = await this.servicioRegistroAlarmas.ObtenerRegistrosByCuenta(
                    ConfiguracionesAPP.Empresa, ConfiguracionesAPP.Cuenta, ConfiguracionesAPP.Usuario);

                // A null or empty result leaves the previous ItemsSource in place, so records
                // loaded earlier stay visible.
                if (lista != null && lista.Count > 0)
                {
                    this.lvwRegistros.ItemsSource = lista;
                }

                this.IsBusy = false;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Ocurrió un error cargando registros en pantalla.", "OK");
            }
        }

        private async Task EnviarSms(BotonSmsRest botonSms)
        {
            IMessagingManager messageManager = new MessagingManager();
            // A fixed prefix is prepended to the stored number, so "111234" becomes "+54111234".
            string prefijoPais = $"+54";
            string numeroTelefono = $"{prefijoPais}{botonSms.NumeroTelefonico}";

            // SendSms returns a flag, and only a false result is reported to the user.
            var success = messageManager.SendSms(numeroTelefono, botonSms.Mensaje);

            if (!success)
            {
                await DisplayAlert("Error", "No se puede enviar Mensaje", "OK");
            }
        }

        private void CargarBotonLlamada()
        {
            Button btnLlamada = new Button()
            {
                TextColor = Color.FromHex("#FFFFFA"),
                BackgroundColor = Color.FromHex("#A1A194"),
                BorderColor = Color.FromHex("#FF6600"),
                BorderWidth = 3,
                CornerRadius = 100,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Image = (FileImageSource)FileImageSource.FromFile("phone.png"),
                WidthRequest = 65
            };

            // Unlike the alarm and SMS buttons, the call button uses an ordinary tap.
            btnLlamada.Clicked += (s, e) =>
            {
                this.HacerLlamada();
            };

            // Takes column 0 of row 0, left of the SMS buttons placed by their Posicion.
            this.GridBotonesSmsAndLlamada.Children.Add(btnLlamada, 0, 0);
        }
        #endregion
    }
}
