/*
 * Keeps Google Map markers in step with a list of traffic incidents, keyed by incident Id.
 * SyncWith adds markers for new Ids and removes markers whose Ids have left the list. Cameras also
 * get a rotated arrow marker, and parking lots get an icon with their disclaimer text drawn on it.
 * FindIncident maps a tapped marker back to its Id, and SetMarkersAlpha dims every incident except
 * a selected one. Errors during a sync or an alpha pass are logged rather than thrown.
 */
using System;
using System.Linq;
using Android.Gms.Maps.Model;
using Common;
using Common.Droid;
using Android.Graphics;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Gms.Maps;
using Android.Content;

namespace VelvoVia.Droid
{
	public class IncidentMarkerHandler
	{
		readonly GoogleMap myMap;
		Resources resources;
		Context context;
		/// <summary>
		/// Holds one marker per incident Id. The arrow dictionary holds entries only for camera
		/// incidents, under the same Ids.
		/// </summary>
		System.Collections.Generic.Dictionary<string, Marker> markerDictionary = new System.Collections.Generic.Dictionary<string, Marker>();
		System.Collections.Generic.Dictionary<string, Marker> markerArrowDictionary = new System.Collections.Generic.Dictionary<string, Marker>();
		public IncidentMarkerHandler (GoogleMap map, Resources resources, Context context)
		{			
			myMap = map;
			this.resources = resources;
			this.context = context;
		}
		

		/// <summary>
		/// Searches both dictionaries linearly by marker Id, so tapping either a camera icon or its
		/// arrow returns the camera's Id. An unknown marker throws.
		/// </summary>
		public string FindIncident (Marker m)
		{
			foreach (var kvp in markerDictionary) {
				if (m.Id == kvp.Value.Id) {
					return kvp.Key;
				}
			}
			foreach (var kvp in markerArrowDictionary) {
				if (m.Id == kvp.Value.Id) {
					return kvp.Key;
				}
			}

			throw new Exception ("no marker found");
		}
		
		/// <summary>
		/// This forgets the markers but leaves them on the map.
		/// </summary>
		public void Reset()
		{
			markerDictionary.Clear ();
			markerArrowDictionary.Clear ();
		}
		public void SyncWith(System.Collections.Generic.IList<TrafficIncident> incidentList)
		{
			// A null list counts as empty, so every tracked marker is removed.
			if (incidentList == null)
				incidentList = new System.Collections.Generic.List<TrafficIncident>();
			try
			{
				// The filter is lazy and checks the dictionary as the loop adds to it, so a
				// duplicate Id later in the list is skipped.
				var toadd = incidentList.Where(ev => !markerDictionary.ContainsKey(ev.Id));
				foreach (var incident in toadd)
				{

					var iconName = String.Format ("{0}_small", TrafficIncidentHelper.TypeIconDictionary [incident.Type]);
					var iconResId = resources.GetIdentifier (iconName.ToLower (), "drawable", context.PackageName);
					BitmapDescriptor bitmap = null;
					var anchorX = 0.5f;
					var anchorY = 0.5f;

					// The arrow turns by heading minus 90 degrees, so a heading of 180 rotates it
					// 90 degrees.
					if (incident.Type == TrafficIncidentType.Camera) {
						MarkerOptions arrowMarkerOption = new MarkerOptions ().SetPosition (LocationHelper.CoordinateToLatLng (incident.Location)).Anchor (anchorX, anchorY).SetRotation (incident.HeadingDirection-90).SetIcon (BitmapDescriptorFactory.FromResource (Resource.Drawable.camera_arrow));
						Marker arrowMarker = myMap.AddMarker (arrowMarkerOption);
						markerArrowDictionary.Add (incident.Id, arrowMarker);
						bitmap = BitmapDescriptorFactory.FromResource (iconResId);
					} else if (incident.Type == TrafficIncidentType.ParkingLot) {
						bitmap = BitmapDescriptorFactory.FromBitmap (DrawParkingLotOnBitmap (context,iconResId, incident.Disclaimer));
						// The parking icon is anchored at its bottom centre, while the other icons
						// are centred.
						anchorY = 1f;
						anchorX = 0.5f;
					} else {
						bitmap = BitmapDescriptorFactory.FromResource (iconResId);
					}

					var markerOption = new MarkerOptions ().SetPosition (LocationHelper.CoordinateToLatLng (incident.Location)).Anchor (anchorX, anchorY).SetTitle (incident.Description).SetIcon (bitmap);
					Marker marker = myMap.AddMarker (markerOption);
					markerDictionary.Add (incident.Id, marker);

				}
				// Stale pairs are copied to a list first, so the dictionary is not changed while
				// it is being enumerated.
				var toRemove = markerDictionary.Where (kvp => !incidentList.Any (ev => kvp.Key==ev.Id)).ToList ();
				foreach (var pair in toRemove)
				{
					pair.Value.Remove ();
					markerDictionary.Remove (pair.Key);
					Marker arrowMarker = null;
					if (markerArrowDictionary.TryGetValue (pair.Key, out arrowMarker)) {
						arrowMarker.Remove ();
						markerArrowDictionary.Remove (pair.Key);
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogException(ex, "SyncWith", 131);
			}
		}

		/// <summary>
		/// With alpha reduced, only the selected incident and its arrow stay fully opaque. Without
		/// it, every marker is reset to full opacity.
		/// </summary>
		public void SetMarkersAlpha(bool incidentsAlphaReduced, TrafficIncident selectedIncident)
		{
			try {
				foreach (var kvp in markerDictionary) {
					if (incidentsAlphaReduced) {
						if (selectedIncident != null && kvp.Key == selectedIncident.Id) {
							kvp.Value.Alpha = 1;
						} else {
							kvp.Value.Alpha = CommonStyleGuide.MapMarkerReducedAlpha;
						}
					} else {
						kvp.Value.Alpha = 1;
					}
				}
				foreach (var kvp in markerArrowDictionary) {
					if (incidentsAlphaReduced) {
						if (selectedIncident != null && kvp.Key == selectedIncident.Id) {
							kvp.Value.Alpha = 1;
						} else {
							kvp.Value.Alpha = CommonStyleGuide.MapMarkerReducedAlpha;
						}
					} else {
						kvp.Value.Alpha = 1;
					}
				}
			}
			catch(Exception ex)
			{
				Logger.LogException(ex, "SetMarkersAlpha", 169);
			}
		}

		/// <summary>
		/// Decodes the icon and makes a mutable copy, using ARGB_8888 when the source has no
		/// config. It then draws the disclaimer right-aligned in green and a white left-aligned
		/// "P", both on the same baseline. If the asset font cannot be loaded, the failure is
		/// logged and the default typeface is used.
		/// </summary>
		Bitmap DrawParkingLotOnBitmap(Context cnt, int resId, string text)
		{
			Bitmap bmp = BitmapFactory.DecodeResource(cnt.Resources, resId);

			Bitmap.Config bmpConfig = bmp.GetConfig();
			if(bmpConfig == null) {
				bmpConfig = Bitmap.Config.Argb8888;
			}

			Bitmap resultImage = bmp.Copy(bmpConfig, true);

			Canvas canvas = new Canvas(resultImage);

			Paint paint = new Paint(PaintFlags.AntiAlias);
			paint.Color = new global::Android.Graphics.Color (CommonStyleGuide.ParkingLotGreenTextColor.ARGB);
			paint.TextSize = context.Resources.GetDimensionPixelSize (Resource.Dimension.parking_lot_disclaimer_text_size);
			try
			{
				Typeface font = Typeface.CreateFromAsset(cnt.Assets, "Digital7/digital-7.ttf");
				paint.SetTypeface(font);
			}
			catch(Exception ex)
			{
				Logger.LogException(ex, "DrawParkingLotOnBitmap", 194);
			}
			paint.TextAlign = Paint.Align.Right;
			canvas.DrawText(text, context.Resources.GetDimensionPixelSize(Resource.Dimension.parking_lot_right_text_position), context.Resources.GetDimensionPixelSize(Resource.Dimension.parking_lot_baseline_position), paint);
			paint.TextAlign = Paint.Align.Left;
			paint.Color = global::Android.Graphics.Color.White;
			canvas.DrawText("P", context.Resources.GetDimensionPixelSize(Resource.Dimension.parking_lot_P_text_position), context.Resources.GetDimensionPixelSize(Resource.Dimension.parking_lot_baseline_position), paint);

			return resultImage;
		}
	}
}
