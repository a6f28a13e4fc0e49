/*
 * Shows one large image above a row of clickable thumbnails built from a collection of items.
 * reloadGallery stores the collection and adds a ThumbItem per item, each wired to Tb_ThisClicked;
 * in Photo mode it also puts a fresh CachedImage into bigContent and selects the first item. The
 * selectedItem setter resets orange thumbnails, clears each item's isSelected and loads the big
 * image.
 */
using System;
using Xamarin.Forms;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using CarouselView.FormsPlugin.Abstractions;
using System.Collections.ObjectModel;
using MasterDetailPageNavigation.Classes;
using System.Linq;

namespace MasterDetailPageNavigation.Elements
{
	public partial class Gallery : Grid
	{
		FFImageLoading.Forms.CachedImage bigImage;

		GalleryClass _selectedItem;
		public ObservableCollection<GalleryClass> gallery_items { get { return _gallery_items; } }
		public GalleryClass selectedItem
		{
			get {
				return _selectedItem;
			}
			set {
				// The orange reset runs only when a previous selection exists, so the first
				// selection after a reload skips it.
				if (thumb_items != null && thumb_items.Children.Count > 0 && gallery_items.Count>0 &&  _selectedItem != null)
				{
					
					foreach(var tmp in thumb_items.Children.OfType<ThumbItem>().Where(a=>a.BackgroundColor==MyColors.orange))
					{
						if(tmp!=null)
							tmp.BackgroundColor = MyColors.black;
					}
				}
					
				
				_selectedItem = value;

				if(gallery_items.Count>0)
					foreach (var item in gallery_items)
						item.isSelected = false;
				
				// Items of any other type leave the big image unchanged.
				if (_selectedItem != null && _selectedItem.type == 1)
				{
					
					bigImage.Source = _selectedItem.big;

				}

			}
		}


		public MediaType selectedMediaType = MediaType.Photo;


		public ObservableCollection<GalleryClass> _gallery_items = new ObservableCollection<GalleryClass>();
		public Gallery()
		{
			
			InitializeComponent();

		}
		public void clear()
		{
			bigContent.Children.Clear();
			thumb_items.Children.Clear();
		}

		public async void reloadGallery(ObservableCollection<GalleryClass> g_items)
		{


			// thumb_items is not cleared here, so thumbnails from an earlier call stay unless
			// clear() runs first.
			this._gallery_items = g_items;

			switch (selectedMediaType)
			{
				case MediaType.Photo:
					bigImage = new FFImageLoading.Forms.CachedImage
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand,
						BitmapOptimizations = true,
						DownsampleToViewSize = true,
						Aspect = Aspect.AspectFill
					};

					bigContent.Children.Clear();
					bigContent.Children.Add(bigImage);

					foreach (var tmpelement in gallery_items)
					{
						ThumbItem tmptb = new ThumbItem(tmpelement);
						tmptb.ThisClicked += Tb_ThisClicked;
						thumb_items.Children.Add(tmptb);
					}
					// Selecting through the setter loads the big image; no thumbnail turns orange,
					// because only Tb_ThisClicked sets that colour.
					if(gallery_items.Count>0)
						selectedItem = gallery_items[0];

					break;
				// Video mode only builds thumbnails; no big view is created and nothing is
				// preselected.
				case MediaType.Video:
					
					foreach (var i in gallery_items)
					{
						
						ThumbItem tmptb = new ThumbItem(i);
						tmptb.ThisClicked += Tb_ThisClicked;
						thumb_items.Children.Add(tmptb);
					}
					break;
			}
		}
		private void Tb_ThisClicked(object sender, EventArgs e)
		{
			var tmp = sender as ThumbItem;
			if (tmp == null)
				return;
			// The setter runs first, so its reset to black cannot undo the orange set on the next
			// line.
			selectedItem = tmp.galleryclass;

			tmp.BackgroundColor = MyColors.orange;
		}
		public void Reload()
		{
		}
		protected override void OnRemoved(View view)
		{
			if (bigImage != null)
				bigImage.Source = null;
			bigImage = null;

			base.OnRemoved(view);
			view = null;
			// Clears the whole FFImageLoading memory cache, not just this gallery's images.
			ImageService.Instance.InvalidateCacheAsync(CacheType.Memory);
		}



	}


}
