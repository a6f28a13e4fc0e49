using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MasterDetailPageNavigation.Logic;
using MasterDetailPageNavigation.Utilities;
using Plugin.Messaging;
using Servicios_Torrorix.Services;
using Xamarin.Forms;
using Xunit;

namespace MasterDetailPageNavigation.Tests
{
    // The alarm app's screens, each hosted in a NavigationPage as that app's start would, against the alarm server stand-in.
    [Collection(AlarmServerCollection.Name)]
    public class AlarmScreensTests
    {
        /// <summary>
        /// The company data is fetched before the page is built, so the page factory, which runs on
        /// the main loop inside LoadApplication, already finds Telefono and Imagen set; Settle then
        /// waits for the work the start begins.
        /// </summary>
        static async Task Host(Func<Page> page, string empresa = "TRX", string cuenta = "1234", string usuario = "001", string clave = "4321")
        {
            var datos = await new EmpresaServicios().ObtenerDatosEmpresaByCodigo(empresa);
            ConfiguracionesAPP.Empresa = empresa;
            ConfiguracionesAPP.Cuenta = cuenta;
            ConfiguracionesAPP.Usuario = usuario;
            ConfiguracionesAPP.Clave = clave;
            ConfiguracionesAPP.Telefono = datos.Telefono;
            ConfiguracionesAPP.Imagen = datos.Imagen;
            Forms.Init();
            Forms.Reset();
            Forms.LoadApplication(() => new Application { MainPage = new NavigationPage(page()) });
            Forms.Settle();
        }

        static string Do(string command) => LeagueAppFixture.Do(command);

        // The screen once it shows text (the pages load their data from the server).
        static string Until(string text)
        {
            // WaitUntil polls for up to 20 seconds; on timeout the assertion message is the screen
            // as it then stands.
            Assert.True(Forms.WaitUntil(() => Forms.Screen().Contains(text)), Forms.Screen());
            return Forms.Screen();
        }

        // The rows of that alarm in the records tab once it has loaded them (as many as expected, if given), then back to the buttons.
        static int Records(string alarma, int expected = -1)
        {
            // Records are counted on the events tab: list rows start with "- ", and a row belongs
            // to the alarm when its last column is that name.
            Do("tap eventTab.png");
            int n = -1;
            // With the default of -1, any non-empty list is accepted; otherwise the wait lasts
            // until exactly expected rows match, and n lives outside the lambda so the failure
            // message reports the last count.
            Assert.True(Forms.WaitUntil(() =>
            {
                var rows = Forms.Screen().Split('\n').Where(l => l.StartsWith("- ")).ToList();
                n = rows.Count(l => l.TrimEnd().EndsWith("| " + alarma));
                return rows.Count > 0 && (expected < 0 || n == expected);
            }), $"{n} records of {alarma}");
            Do("tap alertTab.png");
            return n;
        }

        [Fact]
        public async Task AlertTPage_LongPressSendsTheAlertTheRecordsTabLists_SmsAndCallButtons()
        {
            await Host(() => new AlertTPage());
            Until("SmsDesactivate.png");
            Assert.Contains("<torrorix.png>", Until("[Incendio]"));
            int before = Records("Pánico");

            // Do("OK") answers the open alert, since a command line is taken as a button name
            // while an alert is pending.
            Assert.Contains("!! Éxito: Alerta Enviada", Do("longpress Pánico"));
            Do("OK");
            Records("Pánico", before + 1);

            var sent = CrossMessaging.Current.SmsMessenger.Sent;
            // The SMS list is static and shared by all tests, so it is cleared here for the
            // single-message check to hold.
            sent.Clear();
            Do("longpress SmsDesactivate.png");
            Assert.Equal(new KeyValuePair<string, string>("+543514556677", "DESACTIVAR 4321"), Assert.Single(sent));

            Do("tap phone.png");
            Assert.Equal("tel:3514223344", Forms.OpenedUris.Single());

            // No receiver at the port (the web server's): the alert is not sent, and enviarAlerta says so.
            var web = new Uri(Servicios_Torrorix.Config.URL);
            var conector = new ConectorServer { Server = web.Host, Port = web.Port, Cuenta = "1234", Usuario = "001", Clave = "4321", Evento = "120" };
            Assert.ThrowsAny<Exception>(conector.enviarAlerta);
        }

        [Fact]
        public async Task AlertTPage_CallButton_SaysTheCompanyHasNoPhone()
        {
            // VGL's data carries no phone number, so tapping the phone icon must raise the alert
            // and open no URI.
            await Host(() => new AlertTPage(), "VGL", "5678", "002", "8765");
            Until("[Emergencia médica]");
            Assert.Contains("!! Atención: La empresa no posee un número de Teléfono cargado.", Do("tap phone.png"));
            Assert.Empty(Forms.OpenedUris);
        }

        [Fact]
        public async Task TimerPage_CountsDownThenSendsTheAlert_BackIsRefused()
        {
            await Host(() => new AlertTPage());
            Until("[Acompañamiento]");
            int before = Records("Acompañamiento");
            Assert.Contains("5 Minutos", Do("longpress Acompañamiento"));
            Do("tap img_2");
            Forms.AdvanceClock(TimeSpan.FromSeconds(30));
            Assert.Contains("00:01:", Forms.Screen());

            // Back is refused with an alert while the countdown runs; answering it leaves the
            // timer page shown.
            Assert.Contains("!! Atención: Debe detener la alarma", Do("back"));
            Assert.Contains("TEMPORIZADOR", Do("OK"));
            // Settle lets the sending of the alert finish before the screen is read.
            Forms.AdvanceClock(TimeSpan.FromMinutes(2));
            Forms.Settle();
            Assert.Contains("!! Éxito: Alerta Enviada", Forms.Screen());
            Assert.Contains("[Pánico]", Do("OK"));
            Records("Acompañamiento", before + 1);
        }

        [Fact]
        public async Task TimerPage_LongPressOnDetenerStopsIt_NoAlertIsSent()
        {
            await Host(() => new AlertTPage());
            Until("[Acompañamiento]");
            int before = Records("Acompañamiento");
            Do("longpress Acompañamiento");
            Do("tap img_10");
            // The countdown label, the only one with a colon, is fetched on the main loop so its
            // text can be compared after the stop.
            var timer = Forms.Invoke(() => StartupTests.Tree(((NavigationPage)Application.Current.MainPage).CurrentPage).OfType<Label>().Single(l => l.Text.Contains(':')));
            Assert.Contains("[Pánico]", Do("longpress DETENER"));
            string stopped = timer.Text;
            // Eleven minutes after the stop must fire nothing: no alert, an unchanged label and
            // the same record count.
            Forms.AdvanceClock(TimeSpan.FromMinutes(11));
            Forms.Settle();
            Assert.Null(Forms.PendingAlert);
            Assert.Equal(stopped, Forms.Invoke(() => timer.Text));
            Assert.Equal(before, Records("Acompañamiento"));
        }

        [Fact]
        public async Task AjustesPage_ShowsTheAccount_ActualizarSavesItIntoConfiguracionesAndProperties()
        {
            string folder = Forms.DataFolder;
            // A temporary data folder keeps the saved properties apart from other tests; the
            // finally block deletes it and restores the old path.
            Forms.DataFolder = Directory.CreateTempSubdirectory("ajustes").FullName;
            try
            {
                await Host(() => new AjustesPage());
                var screen = Forms.Screen();
                Assert.Contains("entry txtEmpresa: TRX", screen);
                Assert.Contains("entry txtCuenta: 1234", screen);
                // One star per character, so four for the default clave.
                Assert.Contains("entry txtPass: ****", screen);

                foreach (var line in new[] { "type txtEmpresa VGL", "type txtCuenta 5678", "type txtUsuario 002", "type txtPass 8765" })
                    Forms.Command(line);
                Assert.Contains("!! Éxito: Informacion Actualizada", Do("tap Actualizar"));
                Do("OK");

                var saved = new[] { "VGL", "5678", "002", "8765" };
                Assert.Equal(saved, new[] { ConfiguracionesAPP.Empresa, ConfiguracionesAPP.Cuenta, ConfiguracionesAPP.Usuario, ConfiguracionesAPP.Clave });
                // A new Application built on the main loop reads Properties back, so the values
                // are checked under the AppSettings keys and not only in the static fields.
                var properties = Forms.Invoke(() => new Application().Properties);
                Assert.Equal(saved, new[] { AppSettings.EmpresaKey, AppSettings.CuentaKey, AppSettings.UsuarioKey, AppSettings.ClaveKey }.Select(k => properties[k]));
            }
            finally
            {
                Directory.Delete(Forms.DataFolder, true);
                Forms.DataFolder = folder;
            }
        }
    }
}
