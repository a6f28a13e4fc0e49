/*
 * Builds a two-page carousel for the event's program and tickets. Attaching the page to a parent
 * logs a screen view, wires the pager arrows and the ticket-image tap, and starts `Reload`.
 * `Reload` sets the pager labels and starts `reloadProgram` without awaiting it. `reloadProgram`
 * downloads the game list and then the partner list, one after the other, and fills both into
 * layouts. It then builds the price tables from the fixed lists set up in the constructor and
 * finally hides the spinner.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.GoogleAnalytics;
using System.Net.Http;
using Newtonsoft.Json;
using MasterDetailPageNavigation.Classes;
using Newtonsoft.Json.Linq;
using FFImageLoading.Forms;
using MasterDetailPageNavigation.Elements;

namespace MasterDetailPageNavigation.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinalEight : CarouselPage, IPage
    {
        /// <summary>
        /// Single-tap recognizer that gets attached to `viva_img` in `OnParentSet`, where its
        /// handler opens the external ticket page.
        /// </summary>
        public TapGestureRecognizer viva_tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };

        /// <summary>
        /// Image shown at the top of the program page; `reloadProgram` assigns it every time it
        /// runs, whether or not the downloads succeed.
        /// </summary>
        string _programImage = "http://web.sportleague.example/image/f8.png";
        /// <summary>
        /// Price grid indexed as `[section][row]`. The outer index follows `bigli_title` and the
        /// inner index follows `bigli_row_title`, so both dimensions must keep the same counts as
        /// those lists.
        /// </summary>
        List<List<string>> biglietti = new List<List<string>>();
        List<string> bigli_row_title = new List<string>() { "PARTERRE VIP Numerati", "PARTERRE Numerati", "TRIBUNA Non numerati", "CURVA Non numerati" };
        List<string> bigli_title = new List<string>() { "Quarti di Finale", "Semifinale", "Combo Semifinali", "Finale" };
        List<string> bigli_substring = new List<string>() { "due partite", "una partite", "due partite", "una partite" };
        string bigli_post_price = " € + prevendita";

        public FinalEight()
        {
            InitializeComponent();

            // Each list holds one section's prices in `bigli_row_title` order, and the lists are
            // added in `bigli_title` order.
            List<string> bigli1 = new List<string>() { "50", "40", "22", "15" };
            List<string> bigli2 = new List<string>() { "60", "50", "25", "18" };
            List<string> bigli3 = new List<string>() { "90", "75", "38", "28" };
            List<string> bigli4 = new List<string>() { "70", "50", "30", "20" };

            biglietti.Add(bigli1);
            biglietti.Add(bigli2);
            biglietti.Add(bigli3);
            biglietti.Add(bigli4);
        }        

        protected override void OnParentSet()
        {
            base.OnParentSet();

            GoogleAnalytics.Current.Tracker.SendView("FinalEight");

            // The pagers move between the two carousel children, so the page needs at least two
            // children: the program at 0 and the tickets at 1.
            ticket_pager.ToLeft += (sender, e) => {
                CurrentPage = Children[0];
            };
            programPager.ToRight += (sender, e) => {
                CurrentPage = Children[1];
            };

            viva_tap.Tapped += (s, e) => {
                Device.OpenUri(new System.Uri("http://www.vivaticket.it/ita/location/sala-b1/15305"));
            };
            viva_img.GestureRecognizers.Add(viva_tap);

            // Runs last, so the pagers and tap handler are wired before any content is built.
            Reload();
        }

        void ItemClicked(object sender, EventArgs e)
        {
            // Clicks from senders that are not a `CalendarItem`, or that carry no game, are
            // ignored.
            CalendarItem a = sender as CalendarItem;
            if (a == null || a.gameclass == null)
                return;

            OneGame oneGame = new OneGame(a.gameclass.id);
            // The game page is pushed only when the application's main page is a `MainPage`;
            // otherwise the click does nothing.
            MainPage mainPage = Application.Current.MainPage as MainPage;
            if (mainPage != null)
                mainPage.rootNavigationPage.PushAsync(oneGame, true);
        }

        /// <summary>
        /// Rebuilds the program, partner and ticket sections in that order. Both downloads swallow
        /// every exception, so a failed request just leaves its section empty while the rest of the
        /// page is still built.
        /// </summary>
        public async Task reloadProgram()
        {
           
            programa_list.Children.Clear();
            List<GameClass> lgc = new List<GameClass>();

            HttpClient client = new HttpClient();
            try
            {
                string url = Requests.serverUrl + "?" + "f=FinalEight";

                var uri = new System.Uri(url);
                // A non-success status leaves `lgc` empty, so no calendar rows are added below.
                HttpResponseMessage response = await client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    lgc = JsonConvert.DeserializeObject<List<GameClass>>(content);
                    // The downloaded games are handed to `Merge.mergeGames` before they are
                    // displayed.
                    Merge.mergeGames(lgc);
                }
            }
            catch { }
            client.Dispose();

            // This runs after the first request has finished or failed, so the image and game rows
            // appear only after the network wait.
            programImage.Source = ImageSource.FromUri(new System.Uri(_programImage));
            programa_list.Children.Clear();
            if (lgc.Count > 0)
            {
                foreach (GameClass gc in lgc)
                {
                    CalendarItem calendarItem = new CalendarItem(gc);
                    programa_list.Children.Add(calendarItem);
                }
            }
            // The scroll view is shown once the program rows exist, even if the list is empty.
            rootScoll.IsVisible = true;

            //PARTNERS
            JArray partners = null;
            client = new HttpClient();
            try
            {
                string url = Requests.serverUrl + "?" + "f=FinalEightPartners";

                var uri = new System.Uri(url);
                HttpResponseMessage response = await client.GetAsync(uri);
            
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // The response must be a JSON array. Each element is read for `partner_name`,
                    // `logo` (used as an image URI) and `partner_Type`.
                    partners = JArray.Parse(content);
                }
            }
            catch { }
            client.Dispose();

            int i = 1;

            partner_list.Children.Clear();
            if (partners != null && partners.Count > 0)
            {
                foreach (JToken c in partners)
                {
                    // Each partner becomes a bordered card with a blue title bar, the logo at a
                    // fixed height of 80, and the type shown in brackets underneath.
                    Frame frame = new Frame { OutlineColor = MyColors.black };
                    frame.Padding = new Thickness(1, 1, 1, 1);
                    frame.BackgroundColor = MyColors.white;
                    frame.HorizontalOptions = LayoutOptions.FillAndExpand;
                    frame.VerticalOptions = LayoutOptions.FillAndExpand;
                    StackLayout stac = new StackLayout { Margin = new Thickness(4, 4, 4, 4) };
                    stac.BackgroundColor = MyColors.white;
                    stac.Padding = new Thickness(4, 4, 4, 4);
                    stac.Spacing = 0;
                    frame.Content = stac;

                    Grid grid = new Grid();
                    grid.BackgroundColor = MyColors.blue;
                    grid.Padding = new Thickness(2, 2, 2, 2);
                    grid.HorizontalOptions = LayoutOptions.FillAndExpand;
                    Label p_name = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, FontFamily = "TitilliumWeb-Regular", FontSize = 14, TextColor = MyColors.white, Text = c["partner_name"].ToString() };
                    grid.Children.Add(p_name);
                    stac.Children.Add(grid);

                    CachedImage p_logo = new CachedImage { HeightRequest = 80, Aspect = Aspect.AspectFit, Source = ImageSource.FromUri(new System.Uri(c["logo"].ToString())), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                    stac.Children.Add(p_logo);

                    Label p_type = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, FontFamily = "TitilliumWeb-Regular", FontSize = 14, TextColor = MyColors.black, Text = "[" + c["partner_Type"].ToString() + "]" };
                    stac.Children.Add(p_type);
                    
                    partner_list.Children.Add(frame);

                    i++;
                }
            }

            //BIGLIETTI
            biglietti_list.Children.Clear();
            // Adds one section per title, each with a heading and one two-column row per seat
            // category. For example, `i2 = 2` and `j = 1` give the label "PARTERRE Numerati" next
            // to "75 € + prevendita".
            for (int i2 = 0; i2 < bigli_title.Count; i2++ )
            {
                Label bigliTitle = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, FontFamily = "TitilliumWeb-Bold", FontSize = 18, TextColor = MyColors.black, Margin = new Thickness(0, 10, 0, 0), Text = bigli_title[i2] };
                biglietti_list.Children.Add(bigliTitle);

                // One column collection, with two equal star-width columns, is built per section
                // and shared by that section's row grids.
                ColumnDefinitionCollection columnDefsMenu = new ColumnDefinitionCollection();
                columnDefsMenu.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                columnDefsMenu.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                
                for (int j = 0; j < bigli_row_title.Count; j++)
                { 
                    Grid grid = new Grid { ColumnDefinitions = columnDefsMenu };

                    Label title = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Start, FontFamily = "TitilliumWeb-Regular", FontSize = 14, TextColor = MyColors.black, Text = bigli_row_title[j] };
                    Grid.SetColumn(title, 0);
                    grid.Children.Add(title);

                    Label price = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, FontFamily = "TitilliumWeb-Regular", FontSize = 14, TextColor = MyColors.black, Text = biglietti[i2][j] + bigli_post_price };
                    Grid.SetColumn(price, 1);
                    grid.Children.Add(price);

                    biglietti_list.Children.Add(grid);
                }
            }
            
            // The spinner is hidden only after all three sections are built, because this method
            // is the last step of every `Reload`.
            spinner.IsVisible = false;
            spinner.IsRunning = false;
        }

        /// <summary>
        /// Not awaited, so this returns before any download completes and the spinner stays visible
        /// until `reloadProgram` ends.
        /// </summary>
        public void Reload()
        {
            programPager.setRightText("BIGLIETTI");
            programPager.setLeftVisible(false);
            programPager.setRightVisible(true);

            ticket_pager.setLeftText("CUMULÉ");
            ticket_pager.setLeftVisible(true);
            ticket_pager.setRightVisible(false);

            reloadProgram();
        }

        private void Handle_Scrolled(object sender, Xamarin.Forms.ScrolledEventArgs e)
        {
            // Hides `bottomHider` when the scroll position is within 20 units of the bottom. With
            // a content height of 1000 and a page height of 600, the threshold is 380, so
            // `ScrollY` 380 or more hides it and anything less shows it.
            if (e.ScrollY >= rootScoll.ContentSize.Height - this.Height - 20)
                bottomHider.IsVisible = false;
            else
                bottomHider.IsVisible = true;
        }
    }
}
