/*
 * Shows the company, account, user and password settings held in the static ConfiguracionesAPP and
 * saves edits. Values load once in the constructor; the click handler writes the edits to
 * ConfiguracionesAPP and Application.Current.Properties, then persists the Properties dictionary.
 */
using MasterDetailPageNavigation.Logic;
using MasterDetailPageNavigation.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MasterDetailPageNavigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AjustesPage : ContentPage
    {
        public AjustesPage()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates the txt entries it fills.
            cargarConfiguraciones();
        }

        public void cargarConfiguraciones()
        {
            try
            {
                txtEmpresa.Text= ConfiguracionesAPP.Empresa;
                txtCuenta.Text  = ConfiguracionesAPP.Cuenta    ;
                txtUsuario.Text = ConfiguracionesAPP.Usuario   ;
                txtPass.Text    = ConfiguracionesAPP.Clave     ;
            }
            catch (Exception )
            {
                // The alert is not awaited because this method is synchronous and also runs from
                // the constructor.
                DisplayAlert("Error", "Error cargando configuracion.", "OK");
            }
        }

        private async void Actualizar_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                ConfiguracionesAPP.Empresa = txtEmpresa.Text;
                ConfiguracionesAPP.Cuenta = txtCuenta.Text;
                ConfiguracionesAPP.Usuario = txtUsuario.Text;
                ConfiguracionesAPP.Clave = txtPass.Text;

                // The AppSettings keys tie these stored values to the Properties entries read
                // elsewhere.
                Xamarin.Forms.Application.Current.Properties[AppSettings.EmpresaKey] = txtEmpresa.Text;
                Xamarin.Forms.Application.Current.Properties[AppSettings.CuentaKey] = txtCuenta.Text;
                Xamarin.Forms.Application.Current.Properties[AppSettings.UsuarioKey] = txtUsuario.Text;
                Xamarin.Forms.Application.Current.Properties[AppSettings.ClaveKey] = txtPass.Text;

                // If saving throws, ConfiguracionesAPP already holds the new values even though
                // the error alert is shown.
                await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                await DisplayAlert("Éxito", "Informacion Actualizada", "OK");
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Error guardando nueva configuracion.", "OK");
            }
        }
    }
}
