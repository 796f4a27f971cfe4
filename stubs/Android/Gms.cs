// Stand-in for Google Play services (Xamarin.GooglePlayServices.*): Common (always available), the API client,
// the fused location provider (the device's position, while GPS is on), Maps (a GoogleMap that records
// markers, polylines and camera moves, and lets the host tap and drag), GCM (a registration id kept in the
// device folder), Analytics (hits recorded in GoogleAnalytics.Hits) and Ads (which never fill).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Common
{
	/// <summary>
	/// Most answers go through Device.Post, so they reach the app on the device's UI thread after
	/// the calling code returns, and a test sees them after Device.WaitForIdle. The fused provider
	/// and the GCM id read Device's GPS, position, network and folder. Device.PlayServicesOn
	/// matters only to IsGooglePlayServicesAvailable, and the map changes only through the app's
	/// calls and the host's taps and drags.
	/// </summary>
	public class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0;
		public const int ServiceMissing = 1;

		public int ErrorCode { get; }
		/// <summary>
		/// Always false here, and ErrorCode stays 0 as nothing sets it; a result from the library
		/// can carry an error code and a resolution to start.
		/// </summary>
		public bool HasResolution => false;

		public void StartResolutionForResult(Activity activity, int requestCode)
		{
			activity.StartActivityForResult(new Intent("com.google.android.gms.common.RESOLVE"), requestCode);
		}
	}

	public static class GooglePlayServicesUtil
	{
		public static int IsGooglePlayServicesAvailable(Context context) => Device.PlayServicesOn ? ConnectionResult.Success : ConnectionResult.ServiceMissing;

		/// <summary>
		/// Always false here, while the library counts a missing, outdated or disabled service as
		/// recoverable, so code that offers GetErrorDialog only for recoverable errors won't offer
		/// it under this stub.
		/// </summary>
		public static bool IsUserRecoverableError(int errorCode) => false;

		public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode) =>
			new AlertDialog.Builder(activity).SetMessage("Google Play services error " + errorCode).Create();
	}
}

namespace Android.Gms.Common.Apis
{
	public class Api : Java.Lang.Object
	{
		internal Api(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public interface IGoogleApiClientConnectionCallbacks
	{
		void OnConnected(Bundle connectionHint);
		void OnConnectionSuspended(int cause);
	}

	public interface IGoogleApiClientOnConnectionFailedListener
	{
		void OnConnectionFailed(Android.Gms.Common.ConnectionResult result);
	}

	public interface IGoogleApiClient
	{
		bool IsConnected { get; }
		bool IsConnecting { get; }
		void Connect();
		void Disconnect();
	}

	public class GoogleApiClientBuilder : Java.Lang.Object
	{
		readonly IGoogleApiClientConnectionCallbacks callbacks;

		public GoogleApiClientBuilder(Context context, IGoogleApiClientConnectionCallbacks connectedListener, IGoogleApiClientOnConnectionFailedListener connectionFailedListener)
		{
			// The failure listener and the context are dropped: Connect never fails here, even
			// with Device.PlayServicesOn false, where the library reports failure to that
			// listener.
			callbacks = connectedListener;
		}

		public GoogleApiClientBuilder AddApi(Api api) => this;

		public IGoogleApiClient Build() => new GoogleApiClient(callbacks);
	}

	/// <summary>Connect succeeds: OnConnected on the UI thread.</summary>
	sealed class GoogleApiClient : Java.Lang.Object, IGoogleApiClient
	{
		readonly IGoogleApiClientConnectionCallbacks callbacks;

		public GoogleApiClient(IGoogleApiClientConnectionCallbacks callbacks)
		{
			this.callbacks = callbacks;
		}

		public bool IsConnected { get; private set; }
		public bool IsConnecting { get; private set; }

		public void Connect()
		{
			if (IsConnected || IsConnecting)
				return;
			IsConnecting = true;
			Device.Post(() =>
			{
				IsConnecting = false;
				IsConnected = true;
				callbacks?.OnConnected(null);
			});
		}

		public void Disconnect()
		{
			IsConnected = false;
		}
	}

	public interface IResultCallback
	{
		void OnResult(Java.Lang.Object result);
	}

	public interface IPendingResult
	{
		void SetResultCallback(IResultCallback callback);
	}

	/// <summary>Answers with a success Statuses on the UI thread.</summary>
	sealed class PendingResult : Java.Lang.Object, IPendingResult
	{
		public void SetResultCallback(IResultCallback callback) => Device.Post(() => callback.OnResult(new Statuses(0)));
	}

	public class Statuses : Java.Lang.Object
	{
		public Statuses(int statusCode)
		{
			StatusCode = statusCode;
		}

		public int StatusCode { get; }
	}
}

namespace Android.Gms.Location
{
	public interface ILocationListener
	{
		void OnLocationChanged(Android.Locations.Location location);
	}

	public class LocationRequest : Java.Lang.Object
	{
		public const int PriorityHighAccuracy = 100;

		/// <summary>The device reports each position it is given, whatever the request asks.</summary>
		public LocationRequest SetInterval(long millis) => this;
		public LocationRequest SetFastestInterval(long millis) => this;
		public LocationRequest SetSmallestDisplacement(float meters) => this;
		public LocationRequest SetPriority(int priority) => this;
	}

	public interface IFusedLocationProviderApi
	{
		Android.Locations.Location GetLastLocation(IGoogleApiClient client);
		IPendingResult RequestLocationUpdates(IGoogleApiClient client, LocationRequest request, ILocationListener listener);
		IPendingResult RemoveLocationUpdates(IGoogleApiClient client, ILocationListener listener);
	}

	public static class LocationServices
	{
		public static Api Api { get; } = new Api("LocationServices.API");
		public static IFusedLocationProviderApi FusedLocationApi { get; internal set; } = new FusedLocationProviderApi();
	}

	/// <summary>The device's position: null while GPS is off; listeners hear of each Device.SetPosition on the UI thread.</summary>
	sealed class FusedLocationProviderApi : IFusedLocationProviderApi
	{
		readonly List<ILocationListener> listeners = new List<ILocationListener>();

		public FusedLocationProviderApi()
		{
			Device.PositionChanged += () =>
			{
				lock (listeners)
					foreach (var listener in listeners)
						Deliver(listener);
			};
		}

		/// <summary>
		/// The client is ignored, so a position comes even before Connect has finished; the library
		/// needs the client connected.
		/// </summary>
		public Android.Locations.Location GetLastLocation(IGoogleApiClient client) => Device.GpsOn ? Here() : null;

		public IPendingResult RequestLocationUpdates(IGoogleApiClient client, LocationRequest request, ILocationListener listener)
		{
			lock (listeners)
				if (!listeners.Contains(listener))
					listeners.Add(listener);
			Deliver(listener);
			return new PendingResult();
		}

		public IPendingResult RemoveLocationUpdates(IGoogleApiClient client, ILocationListener listener)
		{
			lock (listeners)
				listeners.Remove(listener);
			return new PendingResult();
		}

		void Deliver(ILocationListener listener)
		{
			if (!Device.GpsOn)
				return;
			var location = Here();
			Device.Post(() =>
			{
				bool registered;
				lock (listeners)
					registered = listeners.Contains(listener);
				if (registered)
					listener.OnLocationChanged(location);
			});
		}

		static Android.Locations.Location Here() => new Android.Locations.Location("fused")
		{
			Latitude = Device.Position.Latitude,
			Longitude = Device.Position.Longitude,
			Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
			Accuracy = 5
		};
	}
}

namespace Android.Gms.Location.Places
{
	/// <summary>Declared so that the app's using of Android.Gms.Location.Places resolves (places come from the server).</summary>
	public interface IPlace
	{
	}
}

namespace Android.Gms.Maps
{
	public interface IOnMapReadyCallback
	{
		void OnMapReady(GoogleMap googleMap);
	}

	public static class MapsInitializer
	{
		public static int Initialize(Context context) => 0;
	}

	/// <summary>Holds one GoogleMap (Map), handed to GetMapAsync's callback on the UI thread.</summary>
	[Register("com/google/android/gms/maps/MapView")]
	public class MapView : FrameLayout
	{
		GoogleMap map;

		public MapView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public GoogleMap Map => map ?? (map = new GoogleMap());

		bool destroyed;

		/// <summary>OnMapReady on the UI thread, unless the view is destroyed by then.</summary>
		public void GetMapAsync(IOnMapReadyCallback callback) => Post(() =>
		{
			if (!destroyed)
				callback.OnMapReady(Map);
		});

		/// <summary>
		/// Empty here, but for OnDestroy's flag: the real MapView needs these forwarded from the
		/// activity to create and draw the map, while GetMapAsync here answers without them.
		/// </summary>
		public void OnCreate(Bundle savedInstanceState)
		{
		}

		public void OnResume()
		{
		}

		public void OnPause()
		{
		}

		public void OnDestroy()
		{
			destroyed = true;
		}

		public void OnLowMemory()
		{
		}
	}

	public class UiSettings : Java.Lang.Object
	{
		public bool ZoomControlsEnabled { get; set; }
		public bool RotateGesturesEnabled { get; set; } = true;
	}

	public class CameraUpdate : Java.Lang.Object
	{
		internal CameraUpdate(Func<CameraPosition, CameraPosition> apply)
		{
			Apply = apply;
		}

		internal Func<CameraPosition, CameraPosition> Apply { get; }
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(old => cameraPosition);

		public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(old => new CameraPosition(latLng, old.Zoom, old.Tilt, old.Bearing));

		/// <summary>Centres the bounds at the zoom where their larger span fills the screen.</summary>
		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(old =>
		{
			// Padding is ignored and the span is in raw degrees, where the real map fits the
			// bounds into the view's size less the padding. Example: a 0.05° by 0.10° box gives
			// span 0.10 and zoom log2(360 / 0.10) ≈ 11.81. A single point gives span 0, taken as
			// 1e-6, so log2 ≈ 28.4, clamped to 21, and a 360° span gives 0, clamped to 2.
			var span = Math.Max(bounds.Northeast.Latitude - bounds.Southwest.Latitude, bounds.Northeast.Longitude - bounds.Southwest.Longitude);
			return new CameraPosition(bounds.Center, (float)Math.Clamp(Math.Log2(360 / Math.Max(span, 1e-6)), 2, 21), old.Tilt, old.Bearing);
		});
	}

	/// <summary>
	/// Records what the app puts on the map (Markers, Polylines, CameraPosition). Camera moves take effect at
	/// once; CameraChange (after an animation's OnFinish) follows on the UI thread. The host taps and drags with
	/// TapMarker, TapMap and DragTo.
	/// </summary>
	public sealed class GoogleMap : Java.Lang.Object
	{
		int markers, polylines;

		internal GoogleMap()
		{
		}

		public List<Marker> Markers { get; } = new List<Marker>();
		public List<Polyline> Polylines { get; } = new List<Polyline>();
		public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);
		public bool MyLocationEnabled { get; set; }
		public bool TrafficEnabled { get; set; }
		public UiSettings UiSettings { get; } = new UiSettings();

		public event EventHandler<CameraChangeEventArgs> CameraChange;
		public event EventHandler<MarkerClickEventArgs> MarkerClick;
		public event EventHandler<MapClickEventArgs> MapClick;

		public Marker AddMarker(MarkerOptions options)
		{
			var marker = new Marker(this, "m" + markers++, options);
			Markers.Add(marker);
			return marker;
		}

		public Polyline AddPolyline(PolylineOptions options)
		{
			var polyline = new Polyline(this, "pl" + polylines++, options);
			Polylines.Add(polyline);
			return polyline;
		}

		/// <summary>
		/// Ignored: padding changes neither the camera nor how NewLatLngBounds fits.
		/// </summary>
		public void SetPadding(int left, int top, int right, int bottom)
		{
		}

		public void MoveCamera(CameraUpdate update) => Move(update, null);

		public void AnimateCamera(CameraUpdate update) => Move(update, null);

		public void AnimateCamera(CameraUpdate update, ICancelableCallback callback) => Move(update, callback);

		/// <summary>A tap on a visible marker: MarkerClick; unless handled, the camera centres on it.</summary>
		public void TapMarker(string id)
		{
			var marker = Markers.FirstOrDefault(m => m.Id == id && m.Visible) ?? throw new InvalidOperationException("no visible marker " + id);
			Device.Post(() =>
			{
				var e = new MarkerClickEventArgs(marker);
				MarkerClick?.Invoke(this, e);
				// Unhandled, the SDK also opens the marker's info window; here only the camera
				// moves.
				if (!e.Handled)
					AnimateCamera(CameraUpdateFactory.NewLatLng(marker.Position));
			});
		}

		/// <summary>A tap on the map (not on a marker): MapClick.</summary>
		public void TapMap(double latitude, double longitude)
		{
			Device.Post(() => MapClick?.Invoke(this, new MapClickEventArgs(new LatLng(latitude, longitude))));
		}

		/// <summary>The user drags the map to centre it there: CameraChange.</summary>
		public void DragTo(double latitude, double longitude)
		{
			Device.Post(() =>
			{
				CameraPosition = new CameraPosition(new LatLng(latitude, longitude), CameraPosition.Zoom, CameraPosition.Tilt, CameraPosition.Bearing);
				CameraChange?.Invoke(this, new CameraChangeEventArgs(CameraPosition));
			});
		}

		void Move(CameraUpdate update, ICancelableCallback callback)
		{
			var position = CameraPosition = update.Apply(CameraPosition);
			Device.Post(() =>
			{
				callback?.OnFinish();
				CameraChange?.Invoke(this, new CameraChangeEventArgs(position));
			});
		}

		public interface ICancelableCallback
		{
			void OnCancel();
			void OnFinish();
		}

		public class CameraChangeEventArgs : EventArgs
		{
			public CameraChangeEventArgs(CameraPosition position)
			{
				Position = position;
			}

			public CameraPosition Position { get; }
		}

		public class MarkerClickEventArgs : EventArgs
		{
			public MarkerClickEventArgs(Marker marker)
			{
				Marker = marker;
			}

			public Marker Marker { get; }
			public bool Handled { get; set; }
		}

		public class MapClickEventArgs : EventArgs
		{
			public MapClickEventArgs(LatLng point)
			{
				Point = point;
			}

			public LatLng Point { get; }
		}
	}
}

namespace Android.Gms.Maps.Model
{
	public class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }

		public override string ToString() => FormattableString.Invariant($"lat/lng: ({Latitude},{Longitude})");
	}

	public class LatLngBounds : Java.Lang.Object
	{
		public LatLngBounds(LatLng southwest, LatLng northeast)
		{
			Southwest = southwest;
			Northeast = northeast;
		}

		public LatLng Southwest { get; }
		public LatLng Northeast { get; }
		public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);

		public LatLngBounds Including(LatLng point) => new LatLngBounds(
			new LatLng(Math.Min(Southwest.Latitude, point.Latitude), Math.Min(Southwest.Longitude, point.Longitude)),
			new LatLng(Math.Max(Northeast.Latitude, point.Latitude), Math.Max(Northeast.Longitude, point.Longitude)));

		public class Builder : Java.Lang.Object
		{
			LatLngBounds bounds;

			public Builder Include(LatLng point)
			{
				bounds = bounds == null ? new LatLngBounds(point, point) : bounds.Including(point);
				return this;
			}

			/// <summary>As Android: fails when no point was included.</summary>
			public LatLngBounds Build() => bounds ?? throw new InvalidOperationException("no included points");
		}
	}

	public class CameraPosition : Java.Lang.Object
	{
		public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
		{
			Target = target;
			Zoom = zoom;
			Tilt = tilt;
			Bearing = bearing;
		}

		public LatLng Target { get; }
		public float Zoom { get; }
		public float Tilt { get; }
		public float Bearing { get; }

		public class Builder : Java.Lang.Object
		{
			LatLng target = new LatLng(0, 0);
			float zoom;

			public Builder Target(LatLng location)
			{
				target = location;
				return this;
			}

			public Builder Zoom(float value)
			{
				zoom = value;
				return this;
			}

			public CameraPosition Build() => new CameraPosition(target, zoom, 0, 0);
		}
	}

	public class BitmapDescriptor : Java.Lang.Object
	{
		/// <summary>The drawable resource it shows, or 0.</summary>
		public int ResourceId { get; internal set; }
		public Bitmap Bitmap { get; internal set; }
	}

	public static class BitmapDescriptorFactory
	{
		public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor { ResourceId = resourceId };

		public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor { Bitmap = image };
	}

	public class MarkerOptions : Java.Lang.Object
	{
		internal LatLng Position = new LatLng(0, 0);
		internal string Title, Snippet;
		internal BitmapDescriptor Icon;
		internal float Rotation, AnchorU = 0.5f, AnchorV = 1f;

		public MarkerOptions SetPosition(LatLng position) => With(() => Position = position);
		public MarkerOptions SetTitle(string title) => With(() => Title = title);
		public MarkerOptions SetIcon(BitmapDescriptor icon) => With(() => Icon = icon);
		public MarkerOptions InvokeIcon(BitmapDescriptor icon) => SetIcon(icon);
		public MarkerOptions SetRotation(float rotation) => With(() => Rotation = rotation);
		public MarkerOptions InvokeRotation(float rotation) => SetRotation(rotation);
		public MarkerOptions Anchor(float u, float v) => With(() => (AnchorU, AnchorV) = (u, v));

		MarkerOptions With(Action set)
		{
			set();
			return this;
		}
	}

	public class Marker : Java.Lang.Object
	{
		readonly Android.Gms.Maps.GoogleMap map;

		internal Marker(Android.Gms.Maps.GoogleMap map, string id, MarkerOptions options)
		{
			this.map = map;
			Id = id;
			Position = options.Position;
			Title = options.Title;
			Snippet = options.Snippet;
			Icon = options.Icon;
			Rotation = options.Rotation;
		}

		/// <summary>"m0", "m1", ... in the order of AddMarker.</summary>
		public string Id { get; }
		public LatLng Position { get; set; }
		public string Title { get; set; }
		public string Snippet { get; set; }
		public BitmapDescriptor Icon { get; set; }
		public float Alpha { get; set; } = 1;
		public float Rotation { get; set; }
		public bool Visible { get; set; } = true;

		public void Remove() => map.Markers.Remove(this);
	}

	public class PolylineOptions : Java.Lang.Object
	{
		internal readonly List<LatLng> Points = new List<LatLng>();
		internal float Width = 10;
		internal int Color = unchecked((int)0xFF000000);

		public PolylineOptions Add(params LatLng[] points) => With(() => Points.AddRange(points));
		public PolylineOptions InvokeWidth(float width) => With(() => Width = width);
		public PolylineOptions InvokeColor(int color) => With(() => Color = color);

		PolylineOptions With(Action set)
		{
			set();
			return this;
		}
	}

	public class Polyline : Java.Lang.Object
	{
		readonly Android.Gms.Maps.GoogleMap map;

		internal Polyline(Android.Gms.Maps.GoogleMap map, string id, PolylineOptions options)
		{
			this.map = map;
			Id = id;
			Points = options.Points.ToList();
			Width = options.Width;
			Color = options.Color;
		}

		public string Id { get; }
		public IList<LatLng> Points { get; set; }
		public float Width { get; set; }
		public int Color { get; set; }

		public void Remove() => map.Polylines.Remove(this);
	}
}

namespace Android.Gms.Gcm
{
	/// <summary>Registration gives the device's id (kept in the device folder); it fails while the network is off.</summary>
	public class GoogleCloudMessaging : Java.Lang.Object
	{
		public const string MessageTypeDeletedMessages = "deleted_messages";
		public const string MessageTypeMessage = "gcm";
		public const string MessageTypeSendError = "send_error";

		public static GoogleCloudMessaging GetInstance(Context context) => new GoogleCloudMessaging();

		public string Register(params string[] senderIds)
		{
			if (!Device.NetworkOn)
				throw new Java.IO.IOException("SERVICE_NOT_AVAILABLE");
			return RegistrationId;
		}

		/// <summary>The intent's message_type extra; a plain message ("gcm") without one.</summary>
		public string GetMessageType(Intent intent) => intent.GetStringExtra("message_type") ?? MessageTypeMessage;

		internal static string RegistrationId => Device.StoredId("gcm_registration_id", () => "gcm-" + Guid.NewGuid().ToString("N"));
	}
}

namespace Android.Gms.Gcm.Iid
{
	/// <summary>Declared so that the app's using of Android.Gms.Gcm.Iid resolves (GoogleCloudMessaging.Register gives the id).</summary>
	public class InstanceID : Java.Lang.Object
	{
	}
}

namespace Android.Gms.Analytics
{
	public class GoogleAnalytics : Java.Lang.Object
	{
		static readonly GoogleAnalytics instance = new GoogleAnalytics();

		/// <summary>Every hit sent by any tracker, with "&amp;tid" set to the tracker's id.</summary>
		public static List<IDictionary<string, string>> Hits { get; } = new List<IDictionary<string, string>>();

		public static GoogleAnalytics GetInstance(Context context) => instance;

		public Tracker NewTracker(string trackingId) => new Tracker(trackingId);

		public void SetLocalDispatchPeriod(int dispatchPeriodInSeconds)
		{
		}
	}

	public class Tracker : Java.Lang.Object
	{
		internal Tracker(string trackingId)
		{
			TrackingId = trackingId;
		}

		public string TrackingId { get; }

		/// <summary>
		/// This and the settings below are ignored: every hit is kept, and no hits are made on
		/// their own for screens or uncaught exceptions as the library makes when tracking is on.
		/// </summary>
		public void SetSampleRate(double sampleRate)
		{
		}

		public void SetSessionTimeout(long sessionTimeout)
		{
		}

		public void EnableExceptionReporting(bool enable)
		{
		}

		public void EnableAutoActivityTracking(bool enabled)
		{
		}

		public void Send(IDictionary<string, string> parameters)
		{
			// A copy of the given fields plus &tid only; the library's tracker adds fields of its
			// own, such as the client id.
			var hit = new Dictionary<string, string>(parameters) { ["&tid"] = TrackingId };
			lock (GoogleAnalytics.Hits)
				GoogleAnalytics.Hits.Add(hit);
		}
	}
}

namespace Android.Gms.Analytics.HitBuilders
{
	public class EventBuilder : Java.Lang.Object
	{
		readonly Dictionary<string, string> hit = new Dictionary<string, string> { ["&t"] = "event" };

		public EventBuilder SetLabel(string label)
		{
			hit["&el"] = label;
			return this;
		}

		public IDictionary<string, string> Build() => new Dictionary<string, string>(hit);
	}

	public class ExceptionBuilder : Java.Lang.Object
	{
		readonly Dictionary<string, string> hit = new Dictionary<string, string> { ["&t"] = "exception" };

		public ExceptionBuilder SetDescription(string description)
		{
			hit["&exd"] = description;
			return this;
		}

		public ExceptionBuilder SetFatal(bool fatal)
		{
			hit["&exf"] = fatal ? "1" : "0";
			return this;
		}

		public IDictionary<string, string> Build() => new Dictionary<string, string>(hit);
	}
}

namespace Android.Gms.Ads
{
	public class AdListener : Java.Lang.Object
	{
		public virtual void OnAdFailedToLoad(int errorCode)
		{
		}

		public virtual void OnAdLoaded()
		{
		}
	}

	public class AdRequest : Java.Lang.Object
	{
		public const int ErrorCodeNoFill = 3;

		public class Builder : Java.Lang.Object
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class AdSize : Java.Lang.Object
	{
		public static AdSize SmartBanner { get; } = new AdSize();
	}

	/// <summary>A banner that never fills: LoadAd tells the listener OnAdFailedToLoad(no fill) on the UI thread.</summary>
	[Register("com/google/android/gms/ads/AdView")]
	public class AdView : View
	{
		public AdView(Context context) : base(context)
		{
		}

		public AdView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public AdListener AdListener { get; set; }
		public AdSize AdSize { get; set; }
		public string AdUnitId { get; set; }

		/// <summary>The last banner asked for; it never fills.</summary>
		public AdRequest Request { get; private set; }

		public void LoadAd(AdRequest request)
		{
			Request = request;
			Device.Banners.Add(this);
			Post(() => AdListener?.OnAdFailedToLoad(AdRequest.ErrorCodeNoFill));
		}
	}
}
