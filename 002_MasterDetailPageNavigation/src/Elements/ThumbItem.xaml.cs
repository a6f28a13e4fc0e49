/*
 * A Grid that shows one gallery item's thumbnail, loaded from its thumb address, and raises
 * ThisClicked on a single tap. Setting galleryclass does the loading and may show the play
 * overlay. The one-argument constructor sets it after InitializeComponent, once the named images
 * exist.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MasterDetailPageNavigation.Classes;

namespace MasterDetailPageNavigation.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThumbItem : Grid
    {
        public event EventHandler ThisClicked;
        public GalleryClass galleryclass
        {
            get { return _galleryclass; }
            set
            {
                _galleryclass = value;
                // Only types 2 and 0 switch the play image on; other types leave its visibility as
                // it was.
                if (_galleryclass.type == 2 || _galleryclass.type == 0)
                {
                    playImage.IsVisible = true;
                }
                thumbImage.BitmapOptimizations = true;
                thumbImage.DownsampleToViewSize = true;
                // new Uri throws if thumb is not an absolute URI.
                thumbImage.Source = ImageSource.FromUri(new Uri(galleryclass.thumb));
            }
        }
        private GalleryClass _galleryclass;

        /// <summary>
        /// With this constructor nothing is shown until galleryclass is assigned, and taps do not
        /// recolour the item.
        /// </summary>
        public ThumbItem()
        {
            InitializeComponent();
            var tapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
            };
            tapGestureRecognizer.Tapped += (sender, args) =>
            {
                ThisClicked(this, null);
            };
            this.GestureRecognizers.Add(tapGestureRecognizer);
        }

        public ThumbItem(GalleryClass __galleryclass)
        {
            InitializeComponent();
            this.galleryclass = __galleryclass;
            var tapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
            };
            tapGestureRecognizer.Tapped += (sender, args) =>
            {
                ThisClicked(this, null);
                // The orange background is set after ThisClicked handlers run, and this class
                // never resets it.
                BackgroundColor = MyColors.orange;
            };
            this.GestureRecognizers.Add(tapGestureRecognizer);
        }

        protected override void OnRemoved(View view)
        {
            base.OnRemoved(view);
        }
    }
}
