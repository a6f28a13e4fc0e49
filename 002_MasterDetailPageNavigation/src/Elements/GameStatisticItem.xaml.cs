/*
 * Shows a titled statistic block that can swap its table for a web view. The web view is filled
 * from the data HTML string, and its height is derived from data_height. String messages from the
 * page are passed on to WVAction subscribers, and the web view is cleaned up when a child is
 * removed.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MasterDetailPageNavigation.Classes;
using System.Threading.Tasks;
using MasterDetailPageNavigation.Pages;

using Xamarin.Forms.Internals;

namespace MasterDetailPageNavigation.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameStatisticItem : StackLayout
    {
        public event EventHandler<string> WVAction;

        public List<TableHeaderCell> headers = new List<TableHeaderCell>();
        public string data = "";
        public int numberOfLeft = 3;
        public int row_height = 20;
        public int font_size = 11;
        public int header_row_space = 1;

        public int data_height = 0;

        public bool first_is_player = false;

        public GameStatisticItem()
        {
            InitializeComponent ();

            
        }

        public void setTitleText(string text) {
            stat_title.Text = text;
        }
        public void setTitleVisible(bool vis) {
            stat_title.IsVisible = vis;
        }

        public void setSubTitleText(string text)
        {
            stat_subtitle.Text = text;
        }
        public void setSubTitleVisible(bool vis)
        {
            stat_subtitle.IsVisible = vis;
        }


        /// <summary>
        /// Contains no await, so it completes synchronously. Visibility changes on the calling
        /// thread, while source and height are set on the main thread; for example, data_height 400
        /// gives a height of 460.
        /// </summary>
        public async Task fillWebView () {
            
            data_table.IsVisible = false;
            dataWeb.IsVisible = true;

            var htmlSource = new HtmlWebViewSource();
            htmlSource.Html = data;

            Device.BeginInvokeOnMainThread(() => {
                dataWeb.Source = htmlSource;
                dataWeb.HeightRequest = data_height + 60;
            });

            dataWeb.RegisterAction(data => {
                // The null check skips raising the event when nobody has subscribed; the sender is
                // this item.
                if (WVAction!=null)
                    WVAction(this, data);                
            });
        }

        protected override void OnRemoved(View view) {
            // Runs whenever any child view is removed, not only dataWeb.
            if (dataWeb != null) {
                dataWeb.Cleanup();
            }
            base.OnRemoved(view);
        }
    }
}
