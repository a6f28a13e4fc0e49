/*
 * A tappable tab cell built on a Grid shows a title label and an icon, and swaps between an "on"
 * and "off" image with black or white text when Icon_pluged is set. Icon_on and Icon_off must be
 * assigned before Icon_pluged, because only their setters build the image sources it reads. A tap
 * on the tab titled "Plus" opens the app's master menu; any other tap selects this button in its
 * BetterTabs grandparent.
 */
using Xamarin.Forms;
using System.Diagnostics;
using BetterTabControls;
using FFImageLoading.Forms;

namespace MasterDetailPageNavigation.Elements
{
	public partial class TabButton : Grid
	{
		public Label label { get { return mylebel; } } // only getter not setter
        string _text;
        public string Title
        {
            
            
            set
            {
                _text = value;
                // Writing through to the label keeps the shown text in step with the property.
                this.mylebel.Text = _text;
            }
            
            get
            {
                return _text;
            }
        }

        string _icon_off;
        ImageSource icon_off_source { set; get; }
        public string Icon_off
        {
            set
            {

                _icon_off = value;

                // Each assignment makes a new source object, even for the same file name.
                icon_off_source = new FileImageSource { File = _icon_off };


            }
            get
            {
                return _icon_off;
            }
        
        }

        string _icon_on;
        ImageSource icon_on_source { set; get; }
        public string Icon_on
        {

            set
            {

                _icon_on = value;

                icon_on_source = new FileImageSource { File = _icon_on };


            }

            get
            {
                return _icon_on;
            }
        }

        bool _icon_pluged;
        public bool Icon_pluged 
        {
            set
            {
                _icon_pluged = value;
                if(_icon_pluged)
                {
                    // The check compares references, so the image is reset only when it holds a
                    // different source object.
                    if (myimage.Source != icon_on_source)
                    {
                        myimage.Source = icon_on_source;
                    }
                    label.TextColor = MyColors.black;
                }
                else
                {
                    if (myimage.Source != icon_off_source)
                    {
                        myimage.Source = icon_off_source;
                    }
                    label.TextColor = MyColors.white;
                }
            }
            get
            {
                return _icon_pluged;
            }
        }

        string _background;
        /// <summary>
        /// The value is only stored; nothing here applies it to the view.
        /// </summary>
        public string Background
        {
            set
            {
                _background = value;
            }
            get
            {
                return _background;
            }
        }

        public TabButton()
		{
            InitializeComponent();

            TapGestureRecognizer gesture = new TapGestureRecognizer { NumberOfTapsRequired = 1};
            gesture.Tapped += (sender,args)=> ThisTabButtonClicked(sender, args);
            this.GestureRecognizers.Add(gesture);


            this.Background = Background;

            // No property can be set before the constructor runs, so Title is null here and the
            // label starts empty.
            this.label.Text = Title;
        }

   

        public void ThisTabButtonClicked(object s, object e)
        {

            Debug.WriteLine("Click on tab "+Title);

            // The "Plus" tab opens the master menu instead of becoming a selected tab.
            if(Title=="Plus")
            {
                MainPage M = Application.Current.MainPage as MainPage;
                if (M != null)
                {
                    M.mainPage.IsPresented = true;
                }
                return;
            }

            BetterTabs parent = null;
            // The tab is expected two levels down, and only an exact BetterTabs type matches, not
            // a subclass.
            if (Parent!=null && Parent.Parent!=null && Parent.Parent.GetType()==typeof(BetterTabs))
            {
                parent = (BetterTabs) Parent.Parent;
                
            }
            if (parent == null)
            {
                return;
            }
            parent.SelectedTabButton = this;
        }
         
    }
    

}
