/*
 * An Entry subclass that adds no behavior; its constructor only calls the base.
 */
using Xamarin.Forms;

namespace MasterDetailPageNavigation.Renderers
{
    public class MyEntry :Entry
    {
        public MyEntry() : base()
        {

        }
    }
}
