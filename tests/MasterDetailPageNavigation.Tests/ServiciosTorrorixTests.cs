/*
 * Calls the Servicios_Torrorix account, company, button and record services against the alarm
 * server of the shared fixture. Known codes give filled results. Unknown accounts, codes or
 * passwords mostly give null; only the SMS buttons give an empty list instead.
 */
using System.Linq;
using System.Threading.Tasks;
using Servicios_Torrorix.Services;
using Xunit;

namespace MasterDetailPageNavigation.Tests
{
    [Collection(AlarmServerCollection.Name)]
    public class ServiciosTorrorixTests
    {
        readonly AlarmServerFixture alarm;

        public ServiciosTorrorixTests(AlarmServerFixture alarm)
        {
            this.alarm = alarm;
        }

        [Fact]
        public async Task ValidarCuenta_GivesTheCompanyOnlyForAKnownAccountAndItsPassword()
        {
            var cuentas = new CuentaServicios();
            Assert.Equal("Torrorix Seguridad", (await cuentas.validarCuenta("TRX", "1234", "001", "4321")).Empresa);
            // A wrong password gives null.
            Assert.Null(await cuentas.validarCuenta("TRX", "1234", "001", "0000"));
            // Credentials that are valid for one company code are rejected under another code.
            Assert.Null(await cuentas.validarCuenta("VGL", "1234", "001", "4321"));
            Assert.Equal("Vigilar SRL", (await cuentas.validarCuenta("VGL", "5678", "002", "87&65")).Empresa);
        }

        [Fact]
        public async Task ObtenerDatosCuenta_TellsWhereTheAlarmReceiverIs()
        {
            var cuenta = await new CuentaServicios().obtenerDatosCuenta("TRX", "1234", "001");
            // The account reports the address and UDP port the fixture passed to the server when
            // it started it.
            Assert.Equal(alarm.Address, cuenta.Server);
            Assert.Equal(alarm.UdpPort.ToString(), cuenta.Puerto);
            // An unknown account number gives null.
            Assert.Null(await new CuentaServicios().obtenerDatosCuenta("TRX", "1234", "002"));
        }

        [Fact]
        public async Task ObtenerDatosEmpresaByCodigo_GivesTheCompanyOrNull()
        {
            var empresa = await new EmpresaServicios().ObtenerDatosEmpresaByCodigo("VGL");
            Assert.Equal("Vigilar SRL", empresa.Empresa);
            Assert.Equal("", empresa.Telefono);
            Assert.Null(await new EmpresaServicios().ObtenerDatosEmpresaByCodigo("XYZ"));
        }

        [Fact]
        public async Task ButtonsAndRecords_OfTheAccount_NoneForAnUnknownOne()
        {
            var botones = await new BotonServicios().ObtenerBotonesAlarmaByCuenta("TRX", "1234", "001");
            Assert.Equal(new[] { "Pánico", "Incendio", "Acompañamiento" }, botones.Select(b => b.Nombre));
            // The third button's counter is 1.
            Assert.Equal(1, botones[2].Contador);
            var sms = await new BotonSmsServicios().ObtenerBotonesSmsByCuenta("TRX", "1234", "001");
            Assert.Equal(new short[] { 1, 2 }, sms.Select(b => b.Posicion));
            Assert.Contains(await new RegistroAlarmasServicios().ObtenerRegistrosByCuenta("TRX", "1234", "001"), r => r.Alarma == "Incendio");

            // For an unknown account, the alarm buttons and the records give null, while the SMS
            // buttons give an empty list.
            Assert.Null(await new BotonServicios().ObtenerBotonesAlarmaByCuenta("TRX", "9999", "001"));
            Assert.Empty(await new BotonSmsServicios().ObtenerBotonesSmsByCuenta("TRX", "9999", "001"));
            Assert.Null(await new RegistroAlarmasServicios().ObtenerRegistrosByCuenta("TRX", "9999", "001"));
        }
    }
}
