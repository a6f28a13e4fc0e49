/*
 * A web view holding at most one callback: RegisterAction replaces any earlier one, Cleanup drops
 * it, and InvokeAction passes data to it or does nothing when none is set.
 */
using System;
using Xamarin.Forms;

namespace MasterDetailPageNavigation.Elements
{
    public class HybridWebView : WebView
    {
        Action<string> action;

        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        public void Cleanup()
        {
            action = null;
        }

        public void InvokeAction(string data)
        {
            if (action != null)
                action(data);
        }
    }
}
