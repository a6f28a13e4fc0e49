/*
 * Builds an effect that routes to the id passed to RoutingEffect, and defines an attached Command
 * property of type ICommand, null by default, which GetCommand and SetCommand read and write on
 * any bindable object.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace MasterDetailPageNavigation
{
    public class LongPressedEffect : RoutingEffect
    {
        public LongPressedEffect() : base("MasterDetailPageNavigation.LongPressedEffect")
        {
        }

        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressedEffect), null);

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }
    }
}
