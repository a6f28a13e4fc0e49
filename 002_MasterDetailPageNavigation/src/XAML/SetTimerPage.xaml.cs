/*
 * Lets the user pick a timer length by tapping one of three images, then pushes a TimerPage that
 * gets the matching value ("2", "5" or "10") and the BotonRest stored by the constructor.
 */
using Servicios_Torrorix.Model;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MasterDetailPageNavigation.XAML
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetTimerPage : ContentPage
    {   

        /// <summary>
        /// Static, so every SetTimerPage instance shares it and the most recently constructed
        /// page's button is the one used.
        /// </summary>
        private static BotonRest _boton;


        public SetTimerPage(BotonRest boton)
        {
            InitializeComponent();
            _boton = boton;
        }

        private async void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            try
            {
                // A sender that is not an Image makes this cast throw, and that exception reaches
                // the catch below.
                Image imageSender = (Image)sender;

                // Obtener el id de la imagen que fue seleccionada y asignar la alarma seleccionada y la funcionalidad que se ejecutara
                if (imageSender == img_2)
                {
                    var timerPage = new TimerPage("2",_boton);
                    await Navigation.PushAsync(timerPage);
                }
                // The checks are independent, but a single image can match only one of them.
                if (imageSender == img_5)
                {
                    var timerPage = new TimerPage("5",_boton);
                    await Navigation.PushAsync(timerPage);
                }
                if (imageSender == img_10)
                {
                    var timerPage = new TimerPage("10",_boton);
                    await Navigation.PushAsync(timerPage);
                }

            }
            catch (Exception)
            {
                // Rethrows with the original stack trace.
                throw;
            }
        }

    }
}
