/*
 * Keeps a tabbed page's title in step with the tabsGrid child whose IAppPage pageName matches a
 * given name. updatePageStates records that child in currentPage, while selectPage also moves
 * TabPages to its index. The first toolbar item switches between App.gear and App.share.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MasterDetailPageNavigation.Pages;

namespace MasterDetailPageNavigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabPage : ContentPage
    {
        public View currentPage;

        public TabPage()
        {
            InitializeComponent();

            ToolbarItems.Add(App.gear);

			toolbarState = 0;
        }

		public void setBottomColor(Color c)
		{
			bottomButtons.BackgroundColor = c;
		}

        public int toolbarState = 0;
		public void changeToolbarRightItemIcon(int index)
		{

            if (ToolbarItems.Count > 0)
            {
                // Index 5 shows the share item and any other index restores the gear. Nothing is
                // added when the toolbar is empty.
                if (index == 5)
                    ToolbarItems[0] = App.share;
                else
                    ToolbarItems[0] = App.gear;
            }
         }


		public void updatePageStates(string page_name)
		{
			if (tabsGrid == null)
				return;

			// Every tabsGrid child is cast to IAppPage, so each must implement it.
			View view = (from a in tabsGrid.Children where ((IAppPage)a).pageName == page_name select a).FirstOrDefault();

            currentPage = view;
			this.Title = ((IAppPage)view).pageTitle;

			toolbarState = 0;
		}

		public void selectPage(string page_name)
		{
			View view = (from a in tabsGrid.Children where ((IAppPage)a).pageName == page_name select a).FirstOrDefault();

			this.Title = ((IAppPage)view).pageTitle;

			// The child's position in tabsGrid is used as the tab index, so tab order must follow
			// grid child order.
			int index = tabsGrid.Children.IndexOf(view);

			TabPages.SelectedTabIndex = index;

		}

		public string getPageTitle()
		{
			string str = "";

			// With no selected tab, the empty string is returned.
			if (TabPages.SelectedTab != null)
			{
				str = TabPages.SelectedTab.pageTitle;
			}

			return str;

		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
         
        }
    }
}
