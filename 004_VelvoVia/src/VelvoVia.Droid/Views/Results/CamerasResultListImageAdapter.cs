/*
 * Fills a ListView with one row per TrafficIncident in a SmartCollection. Each row gets the item's
 * title, disclaimer and heading text, plus a CameraImageViewHandler that is given the item's Url
 * and the value 30. Handlers are kept per row view in a dictionary, so a recycled row reuses its
 * handler with a new camera instead of getting a new one. The owning activity calls OnPause and
 * OnResume, which set Paused on every handler made so far.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using VelvoVia.ViewModel;
using Common;
using System.Collections.Concurrent;
using Android.Views.Animations;
using Android.Graphics;
using System.Linq.Expressions;


namespace VelvoVia.Droid
{
    class CamerasResultListImageAdapter : BaseAdapter
    {
        private readonly Context context;
        public SmartCollection<TrafficIncident> Collection { get; } = new SmartCollection<TrafficIncident>();
        /// <summary>
        /// Keyed by the inflated row layout. Entries are added only when a new row is inflated and
        /// never removed, so the count follows the number of row views rather than the item count.
        /// </summary>
        private Dictionary<View, CameraImageViewHandler> cameraHandlers = new Dictionary<View, CameraImageViewHandler>();

        public CamerasResultListImageAdapter(Context context, SmartCollection<TrafficIncident> cameras)
        {
            this.context = context;
            this.Collection = cameras;

        }

        public override int Count
        {
            get
            {
                return Collection.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Rows read items straight from Collection by position, so no Java object is returned
            // here.
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            RelativeLayout layout;
            if (convertView == null)
            {
                layout = (context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater)
                    .Inflate(Resource.Layout.ResultsCamerasListItem, null) as RelativeLayout;

                FillInfo(layout, Collection[position]);

                // The row itself is the key, so a later call that gets this row back as
                // convertView finds this handler.
                cameraHandlers[layout] = new CameraImageViewHandler(layout, Collection[position].Url, 30);
            }
            else
            {
                // ListView hands back rows that this adapter inflated, so the lookup below finds
                // that row's handler. The handler is pointed at the new item instead of being
                // replaced.
                layout = convertView as RelativeLayout;
                FillInfo(layout, Collection[position]);
                cameraHandlers[layout].SetCamera(Collection[position].Url, 30);
            }
            return layout;
        }

        void FillInfo(RelativeLayout rl, TrafficIncident item)
        {
            rl.FindViewById<TextView>(Resource.Id.resultCamerasListTitle).Text = item.CameraTitle;
            rl.FindViewById<TextView>(Resource.Id.resultCamerasListInfo).Text = item.Disclaimer;
            rl.FindViewById<TextView>(Resource.Id.resultCamerasListDescription).Text = item.HeadingDirectionString;
        }

        public void OnPause()
        {
            foreach (var i in cameraHandlers.Values) i.Paused = true;
        }

        public void OnResume()
        {
            foreach (var i in cameraHandlers.Values) i.Paused = false;
        }
    }
}
