// Stand-in for FFImageLoading(.Forms): CachedImage (an Image the console shows by its source) and the ImageService settings the app makes.
using System;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Config;
using FFImageLoading.Work;

namespace FFImageLoading.Work
{
	public enum InterpolationMode { Default, None, Low, Medium, High }
}

namespace FFImageLoading.Cache
{
	public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Config
{
	public class Configuration
	{
		public static Configuration Default { get; } = new Configuration();
		public InterpolationMode DownsampleInterpolationMode { get; set; }
		public bool FadeAnimationEnabled { get; set; } = true;
		public bool FadeAnimationForCachedImages { get; set; } = true;
		public TimeSpan DiskCacheDuration { get; set; } = TimeSpan.FromDays(30);
		public bool TryToReadDiskCacheDurationFromHttpHeaders { get; set; } = true;
	}
}

namespace FFImageLoading
{
	public class ImageService
	{
		public static ImageService Instance { get; } = new ImageService();
		public Configuration Config { get; private set; } = Configuration.Default;
		public void Initialize() { }
		public void Initialize(Configuration configuration) => Config = configuration;
		/// <summary>
		/// Completes without clearing anything, whereas FFImageLoading removes the images held in
		/// the given cache.
		/// </summary>
		public Task InvalidateCacheAsync(CacheType cacheType) => Task.CompletedTask;
	}
}

namespace FFImageLoading.Forms
{
	public class CachedImage : Xamarin.Forms.Image
	{
		/// <summary>
		/// These options are only stored, so this CachedImage does no downsampling or caching.
		/// </summary>
		public bool DownsampleToViewSize { get; set; }
		public bool BitmapOptimizations { get; set; }
		public bool TransparencyEnabled { get; set; }
		public TimeSpan? CacheDuration { get; set; }
		public CacheType? CacheType { get; set; }
	}
}
