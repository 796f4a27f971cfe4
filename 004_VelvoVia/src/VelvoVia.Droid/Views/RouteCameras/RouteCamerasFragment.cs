/*
 * Moves the route-camera layout to follow the view model's ScreenState. Focusing the from or to
 * field sets the state. Each ScreenState change moves the autocomplete panel and the to field, and
 * shows or hides the from field. Views are looked up once in OnCreateView, where the handlers are
 * attached and the screen gets its first layout. Focus handlers only write the state and the
 * PropertyChanged handler only reads it, so the view model is the one place the state lives.
 */
using System;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Android.App;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Droid.Views;
using VelvoVia.ViewModel;


namespace VelvoVia.Droid
{
    [FragmentInDroidMenu]
    [Register("velvovia.droid.RouteCamerasFragment")]
    public class RouteCamerasFragment : BaseFragment<RouteCamerasViewModel>
    {
        LinearLayout autoCompleteLayout;
        TextView fromText;
        TextView toText;

        public RouteCamerasFragment() : base(Resource.Layout.RouteCamerasFragment)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = base.OnCreateView(inflater, container, savedInstanceState);
            try
            {
                autoCompleteLayout = v.FindViewById<LinearLayout>(Resource.Id.autoCompleteLayout);
                fromText = v.FindViewById<TextView>(Resource.Id.fromText);
                toText = v.FindViewById<TextView>(Resource.Id.toText);
                fromText.FocusChange += FromFocused;
                toText.FocusChange += ToFocused;
                // Unsubscribing first keeps the handler attached only once if OnCreateView runs
                // again on the same view model.
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
                // Applies the current state now, because a state set before this view existed
                // raised no event here.
                UpdateScreen();
            }
            catch (Exception e)
            {
                // A failure while wiring up is logged and the view is still returned, maybe
                // without some handlers.
                Common.Logger.LogException(e);
            }
            return v;
        }

        /// <summary>
        /// Only ScreenState changes trigger a relayout; other properties are ignored.
        /// </summary>
        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RouteCamerasViewModel.ScreenState))
            {
                UpdateScreen();
            }
        }

        /// <summary>
        /// ScreenState values not matched below leave the layout as it is.
        /// </summary>
        void UpdateScreen()
        {
            if (ViewModel.ScreenState == RouteCamerasScreenState.AutoCompleteFrom)
            {
                // In AutoCompleteFrom the to field stays under the from field, and the suggestion
                // panel is placed directly under the from field.
                SetToLocation(true);
                (autoCompleteLayout.LayoutParameters as RelativeLayout.LayoutParams).RemoveRule(LayoutRules.Below);
                (autoCompleteLayout.LayoutParameters as RelativeLayout.LayoutParams).AddRule(LayoutRules.Below, Resource.Id.fromText);
                fromText.Visibility = ViewStates.Visible;
            }
            else if (ViewModel.ScreenState == RouteCamerasScreenState.AutoCompleteTo)
            {
                // In AutoCompleteTo the to field moves up below buttonSort and the panel goes
                // under the to field. The from field is hidden with Invisible, which keeps its
                // layout space, unlike Gone.
                SetToLocation(false);
                (autoCompleteLayout.LayoutParameters as RelativeLayout.LayoutParams).RemoveRule(LayoutRules.Below);
                (autoCompleteLayout.LayoutParameters as RelativeLayout.LayoutParams).AddRule(LayoutRules.Below, Resource.Id.toText);
                fromText.Visibility = ViewStates.Invisible;
            }
            else if (ViewModel.ScreenState == RouteCamerasScreenState.LocationSelected || ViewModel.ScreenState == RouteCamerasScreenState.Start)
            {
                // Start and LocationSelected restore the default order, but the autocomplete panel
                // keeps whatever Below rule it last had.
                SetToLocation(true);
                fromText.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// The old Below rule is removed before the new one is added, so the to field has one
        /// anchor: fromText when belowFrom is true, buttonSort otherwise.
        /// </summary>
        private void SetToLocation(bool belowFrom)
        {
            (toText.LayoutParameters as RelativeLayout.LayoutParams).RemoveRule(LayoutRules.Below);
            if (belowFrom)
                (toText.LayoutParameters as RelativeLayout.LayoutParams).AddRule(LayoutRules.Below, Resource.Id.fromText);
            else
                (toText.LayoutParameters as RelativeLayout.LayoutParams).AddRule(LayoutRules.Below, Resource.Id.buttonSort);

        }

        void FromFocused(object sender, View.FocusChangeEventArgs e)
        {
            // Only gaining focus changes the state; losing it does nothing.
            if (e.HasFocus)
                this.ViewModel.ScreenState = RouteCamerasScreenState.AutoCompleteFrom;
        }

        void ToFocused(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
                this.ViewModel.ScreenState = RouteCamerasScreenState.AutoCompleteTo;
        }

    }
}
