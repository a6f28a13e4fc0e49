/*
 * Shows one news item in a web view and lets the user share it. The object constructor casts its
 * argument to NewsClass, binds it, logs an analytics view, adds the shared App.share toolbar item
 * and wraps the item's HTML in a styled body. getNew instead awaits Requests.GetNewsById, then
 * reads the item from the shared App.news dictionary and shows its raw content. Once the page has
 * left the navigation stack, OnDisappearing drops its toolbar items, web source, binding and
 * content.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Xamarin.Forms;
using MasterDetailPageNavigation.Classes;
using Newtonsoft.Json;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Plugin.GoogleAnalytics;

namespace MasterDetailPageNavigation.Pages
{
    public partial class OneNews : ContentPage
    {
        public NewsClass news { get; set; }
        public OneNews()
        {
            InitializeComponent();
            Title = "new";
        }

        public OneNews(Object _news)
        {
            // The cast gives null for anything that isn't a NewsClass, and the reads of news.id
            // and news.title below would then throw.
            news = _news as NewsClass;
            BindingContext = _news;
            InitializeComponent();

			GoogleAnalytics.Current.Tracker.SendView("News/" + news.id);

            Title = news.title;
            ToolbarItems.Add(App.share);

            HtmlWebViewSource htmlSource = new HtmlWebViewSource();
            // The style block applies the bundled font and makes every image span the page width;
            // the item's content goes into the body as-is.
            htmlSource.Html = "<style type=\"text/css\">" +
                              "@font-face {" +
                              "font-family: TitilliumWeb-Regular;" +
                              "src: url('TitilliumWeb-Regular.ttf')" +
                             "}" +
                            "body {" +
                              "width: 100%;" +
                              "font-family: TitilliumWeb-Regular;" +
                              "font-size: medium;" +
                             "}" +
                             "img {" +
                              "width: 100%;" +
                             "}" +
                             "</style>"+
                             "<body>"+news.content + "</body>";
            contentView.Source = htmlSource;
        }

        public async Task getNew(int id)
        {
            this.IsBusy = true;
            await Requests.GetNewsById(id);
            // If the request did not put the id into App.news, the page keeps its current item and
            // only IsBusy is reset.
            if(App.news.ContainsKey(id)){
                news = App.news[id];
                this.BindingContext = news;

                HtmlWebViewSource htmlSource = new HtmlWebViewSource();
                // Unlike the constructor, this path shows the content without the style wrapper.
                htmlSource.Html = news.content;
                contentView.Source = htmlSource;
            }
             this.IsBusy = false;
        }


        public async Task<Boolean> ToolbarRightItemClicked()
        {
            // Only "Facebook" leads to an action; Email, Twitter, Cancel or a dismissed sheet fall
            // to default, and true is returned in every case.
            string result = await DisplayActionSheet("Share", "Cancel", null, "Email", "Twitter", "Facebook");

            switch (result)
            {
                case "Facebook":
                    {
                        var url = "https://www.facebook.com/sharer/sharer.php?u=";
                        if (this.news == null) return true;
                        url += Uri.EscapeDataString(this.news.url);

                        Device.OpenUri(new System.Uri(url));
                    }
                    break;

                default:
                    break;
            }
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The page is still on the stack when another page was pushed over it, so it is kept
            // intact for the user's return.
            if (Navigation.NavigationStack.Contains(this)) return;
            if (ToolbarItems != null)
                ToolbarItems.Clear();
            if (contentView != null)
                contentView.Source = null;
            contentView = null;
            BindingContext = null;
            Content = null;
            GC.Collect();
        }

        private void Handle_Scrolled(object sender, ScrolledEventArgs e)
        {

        }
        
    }



}
