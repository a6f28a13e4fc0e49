/*
 * Shows a pager bar of left, current and right labels whose texts callers set; a tap on a visible
 * side area raises ToLeft or ToRight, passing the tapped view as sender and null args.
 */
using Xamarin.Forms;

namespace MasterDetailPageNavigation.Elements
{

	public partial class CalendarPager : Grid
	{
        public CalendarPager()
        {
            InitializeComponent();
            // The color is read once here, so a later change to App.selectedHeaderColor leaves an
            // existing pager unchanged.
            BackgroundColor = App.selectedHeaderColor;	
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
        }

        public event System.EventHandler ToRight;
        public event System.EventHandler ToLeft;

        public void setLeftVisible(bool v)
		{
			leftGrid.IsVisible = v;
			
			// The recognizer is attached only while none exists; hiding keeps it, so showing again
			// adds no second handler raising ToLeft twice per tap.
			if (v && leftGrid.GestureRecognizers.Count == 0) {
				var singleTap = new TapGestureRecognizer
				{
				NumberOfTapsRequired = 1
				};
				singleTap.TappedCallback = (sender, args) => {
					// With no subscribers a tap does nothing.
					if (ToLeft != null) {
						ToLeft(sender, null);
					}
				};
				leftGrid.GestureRecognizers.Add(singleTap);
			}
		}

        public void setRightVisible(bool v)
        {
            rightGrid.IsVisible = v;
            // Same one-time attachment as the left side.
            if (v && rightGrid.GestureRecognizers.Count == 0)
            {
                var singleTap = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };
                singleTap.TappedCallback = (sender, args) =>
                {
                    if (ToRight != null)
                    {
                        ToRight(sender, null);
                    }
                };
                rightGrid.GestureRecognizers.Add(singleTap);
            }
        }

        public void setLeftText(string v)
        {
            leftLabel.Text = v;
        }
        public void setRightText(string v)
        {
            rightLabel.Text = v;
        }

        public void setCurrentText(string v)
        {
            currentLabel.Text = v;
        }
    }
}
