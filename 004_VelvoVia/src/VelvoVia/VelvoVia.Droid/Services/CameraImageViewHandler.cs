/*
 * Loads a camera image from a URL into an ImageView, with a spinner during the download, and
 * reloads it on each small refresh tick from the messenger. A load starts on creation, on
 * SetCamera, on unpausing and on each tick, but is skipped while paused, while one is already
 * running, or when there is no URL. SetCamPic scales the bitmap to the parent's width and, for
 * images narrower than that width, crops it to half the display height. End must be called to drop
 * the messenger subscription.
 */
using System;
using System.Threading.Tasks;
using System.Net;

using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Graphics;
using Common;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace VelvoVia.Droid
{
	public class CameraImageViewHandler
	{
		readonly ImageView imageView;
		readonly ProgressBar progress;
		readonly Context context;

		MvxSubscriptionToken token;
		string imageUrl;
		/// <summary>
		/// The updating flag keeps loads from overlapping. It is always cleared because SetCamPic
		/// catches its own exceptions.
		/// </summary>
		bool paused = false, updating = false;


		public CameraImageViewHandler (View parentView, string url, int refreshInterval)
		{
			imageView=parentView.FindViewById<ImageView>(Resource.Id.CameraImageView);
			progress=parentView.FindViewById<ProgressBar>(Resource.Id.CameraImageProgress);
			imageUrl = url;
			context = parentView.Context;
			UpdateCamPic ().Forget();
			var messenger = Mvx.Resolve<IMvxMessenger> ();
			// The token is kept so End can unsubscribe. Handling on the main thread keeps view
			// changes on the UI thread.
			token = messenger.SubscribeOnMainThread<RefreshMvxMessage>(HandleRefreshMessage);
		}

		/// <summary>
		/// Swaps the URL and reloads at once, unless paused or a load is running.
		/// </summary>
		public void SetCamera(string url, int refreshInterval)
		{
			imageUrl = url;
			UpdateCamPic ().Forget ();
		}

		public bool Paused {
			get {
				return paused;
			}
			// Unpausing starts a reload at once rather than waiting for the next tick.
			set {
				paused = value;
				if (!paused) {
					UpdateCamPic ().Forget ();
				}
			}
		}

		public void End()
		{
			if (token != null) {
				Mvx.Resolve<IMvxMessenger> ().Unsubscribe<RefreshMvxMessage> (token);
				token = null;
			}
		}

		void HandleRefreshMessage(RefreshMvxMessage msg)
		{
			// Only ticks carrying the Small flag cause a reload.
			if (msg.RefreshId.HasFlag (RefreshTick.Small))
			{
				if (!Paused) {
					UpdateCamPic ().Forget ();
				}
			}
		}

		async Task UpdateCamPic()
		{
			if (!updating && !Paused && !String.IsNullOrEmpty (imageUrl)) {
				updating = true;
				await SetCamPic (context, progress, imageView, imageUrl, -1, -1);
				updating = false;
			}
		}

		/// <summary>
		/// Width and height of -1 mean the parent's width and half the display height. For a
		/// 400x400 image and a width of 1080, the scale is 0.37, giving 1080x1080. With a
		/// 1920-pixel display the target is 960, so 60 rows are cut from the top and bottom.
		/// Returns false on an empty image or any error.
		/// </summary>
		public static async Task<bool> SetCamPic(Context context, ProgressBar progress, ImageView imageView,string imageUrl, int width, int height)
		{
			try {
				progress.Visibility = Android.Views.ViewStates.Visible;
				imageView.Visibility = ViewStates.Invisible;
				var img = await GetImageBitmapFromUrl (imageUrl);
				if (img == null || img.Width == 0) {
					imageView.Visibility = ViewStates.Visible;
					progress.Visibility = ViewStates.Invisible;
					return false;
				}
				int imgHeight = img.Height;
				int imgWidth = img.Width;
				if (width == -1)
				{
					width=(imageView.Parent as View).Width;
				}
				int measuredWidth = width;
				// A scale above 1 means the image is wider than the view. In that case only the
				// view height is reduced, and the bitmap is left unscaled and uncropped.
				float scale = ((float)img.Width /(float) measuredWidth);
				if (scale > 1) {
					imgHeight = (int)(img.Height / scale);
				} else {
					imgHeight = (int)(img.Height / scale);
					imgWidth = measuredWidth;
					var targetHeight = height;
					if (height == -1) {
						// If the display size cannot be read, 1000 is used, so the target height
						// becomes 500.
						int measuredHeight = 1000;
						try {
							var windowManager = context.GetSystemService (Context.WindowService).JavaCast<Android.Views.IWindowManager>();
							var display = windowManager.DefaultDisplay;
							var metrics = new Point ();
							display.GetSize (metrics);
							measuredHeight = metrics.Y;
						} catch(Exception) {

						}
						targetHeight = (int)(measuredHeight/2f);
					}
					img = Bitmap.CreateScaledBitmap(img, imgWidth, imgHeight, true);
					if (imgHeight > targetHeight) {
						var diff = img.Height - targetHeight;
						imgHeight-=diff;
						// Equal halves of the excess are cut from the top and bottom so the centre
						// stays visible.
						img = Bitmap.CreateBitmap (img, 0, diff/2, imgWidth, imgHeight);
					}
				}
					
				imageView.SetImageBitmap (img);
				// This assumes the ImageView's parent is a FrameLayout. The height is the computed
				// image height.
				var layoutParams = new Android.Widget.FrameLayout.LayoutParams (Android.Widget.LinearLayout.LayoutParams.MatchParent, imgHeight);
				layoutParams.Gravity = GravityFlags.Top;
				imageView.LayoutParameters=layoutParams;
				imageView.Visibility = Android.Views.ViewStates.Visible;
				progress.Visibility = Android.Views.ViewStates.Invisible;
			}
			catch(Exception ex) {
				Logger.Log<DefaultLogFilter> (LogLevel.Error, ex.ToString ());
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns null for an empty download or bytes that do not decode to a bitmap. Network
		/// errors propagate to SetCamPic.
		/// </summary>
		static async Task<Bitmap> GetImageBitmapFromUrl(string url)
		{
			Bitmap imageBitmap = null;

			using (var webClient = new WebClient())
			{
				var imageBytes = await webClient.DownloadDataTaskAsync(url);
				if (imageBytes != null && imageBytes.Length > 0)
				{
					imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
				}
			}

			return imageBitmap;
		}
	}
}
