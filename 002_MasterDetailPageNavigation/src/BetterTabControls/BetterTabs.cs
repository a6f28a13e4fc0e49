/*
 * A grid of tabs whose child Grids hold BetterTab bodies and TabButton buttons, tied together by
 * one selected index. The tab at that position is shown, and the button whose grid column equals
 * the index is highlighted. Setting the index or the button, or adding a child once both tabs and
 * buttons exist, runs showTab. showTab also reloads the tab's content when it is an IPage and
 * passes the tab's pageName to the nearest TabPage ancestor.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using MasterDetailPageNavigation;
using MasterDetailPageNavigation.Elements;
using MasterDetailPageNavigation.Pages;

namespace BetterTabControls
{
    public class BetterTabs : Grid
    {
        int _selectedTabIndex;

        public Color SelectedColor { get; set; }
        public Color UnselectedColor { get; set; }

        List<BetterTab> tabs
        {
            // Tabs are searched only one level down inside child Grids and counted in child order,
            // while buttons are matched by column, so the nth tab must pair with the button in
            // column n.
            get { return Children.OfType<Grid>().SelectMany(a => a.Children.OfType<BetterTab>()).ToList(); }
        }

        IEnumerable<TabButton> buttons
        {
            get { return Children.OfType<Grid>().SelectMany(a => a.Children.OfType<TabButton>()); }
        }

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                _selectedTabIndex = value;
                showTab();
            }
        }

        public BetterTab SelectedTab
        {
            get { return tabs.ElementAtOrDefault(_selectedTabIndex); }
        }

        public TabButton SelectedTabButton
        {
            get { return buttons.FirstOrDefault(a => GetColumn(a) == _selectedTabIndex); }
            set { SelectedTabIndex = GetColumn(value); }
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (tabs.Count > 0 && buttons.Any())
                showTab();
        }

        void showTab()
        {
            BetterTab tab = SelectedTab;
            // An index past the last tab changes nothing, not even button colors.
            if (tab == null)
                return;

            foreach (BetterTab t in tabs)
                t.IsVisible = t == tab;

            foreach (TabButton b in buttons)
            {
                b.Icon_pluged = GetColumn(b) == _selectedTabIndex;
                b.BackgroundColor = b.Icon_pluged ? SelectedColor : UnselectedColor;
            }

            (tab.Content as IPage)?.Reload();

            Element e = Parent;
            while (e != null && !(e is TabPage))
                e = e.Parent;
            (e as TabPage)?.updatePageStates(tab.pageName);
        }
    }
}
