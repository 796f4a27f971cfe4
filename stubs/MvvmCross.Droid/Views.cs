// Stand-in for MvvmCross 4's Android views: the splash screen, MvxActivity<T>, MvxFragmentActivity<T>,
// MvxFragment<T> (support v4), the view presenter that starts the activity of a view model, and
// BindingInflate. Only what VelvoVia calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.Droid;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;

namespace MvvmCross.Droid.Views
{
	public interface IMvxAndroidView
	{
		IMvxViewModel ViewModel { get; set; }
	}

	public interface IMvxAndroidViewPresenter : IMvxViewPresenter
	{
	}

	/// <summary>Starts the activity of the requested view model, with the request in its Intent; Close finishes it.</summary>
	public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
	{
		public const string RequestExtra = "MvxViewModelRequest";
		static readonly Dictionary<string, MvxViewModelRequest> requests = new Dictionary<string, MvxViewModelRequest>();

		public virtual void Show(MvxViewModelRequest request)
		{
			var viewType = Application.Context.GetType().Assembly.GetTypes().First(t => typeof(IMvxAndroidView).IsAssignableFrom(t) && MvxActivityViewModels.ViewModelTypeOf(t) == request.ViewModelType);
			var key = Guid.NewGuid().ToString();
			lock (requests) requests[key] = request;
			var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
			var intent = new Intent((Context)activity ?? Application.Context, viewType);
			intent.PutExtra(RequestExtra, key);
			if (activity == null)
				intent.AddFlags(ActivityFlags.NewTask);
			((Context)activity ?? Application.Context).StartActivity(intent);
		}

		public virtual void Close(IMvxViewModel viewModel)
		{
			var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
			if ((activity as IMvxAndroidView)?.ViewModel == viewModel)
				activity.Finish();
		}

		/// <summary>The view model that the Intent asks for: the request's, or the view's own type.</summary>
		public static IMvxViewModel LoadViewModel(Intent intent, Type viewModelType)
		{
			MvxViewModelRequest request = null;
			var key = intent?.GetStringExtra(RequestExtra);
			if (key != null)
				lock (requests) requests.Remove(key, out request);
			return Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request ?? new MvxViewModelRequest(viewModelType, null), null);
		}
	}

	static class MvxActivityViewModels
	{
		public static Type ViewModelTypeOf(Type viewType)
		{
			for (var t = viewType; t != null; t = t.BaseType)
				if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(MvxActivity<>) || t.GetGenericTypeDefinition() == typeof(MvvmCross.Droid.Support.V4.MvxFragmentActivity<>)))
					return t.GetGenericArguments()[0];
			return null;
		}
	}

	/// <summary>Runs the app's Setup once per process; each splash screen then hands over to the app start.</summary>
	public abstract class MvxSplashScreenActivity : Activity
	{
		readonly int resourceId;
		bool triggered;

		protected MvxSplashScreenActivity(int resourceId)
		{
			this.resourceId = resourceId;
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(resourceId);
		}

		protected override void OnResume()
		{
			base.OnResume();
			MvxAndroidSetupSingleton.EnsureInitialized(this);
			if (triggered)
				return;
			triggered = true;
			TriggerFirstNavigate();
		}

		/// <summary>
		/// Called right after EnsureInitialized returns, with no completion callback in this stub.
		/// MvvmCross's splash screen finishes setup in the background and navigates only once that
		/// completes.
		/// </summary>
		protected virtual void TriggerFirstNavigate()
		{
			Mvx.Resolve<IMvxAppStart>().Start();
		}
	}

	public abstract class MvxActivity : Activity, IMvxAndroidView
	{
		public IMvxViewModel ViewModel { get; set; }

		protected abstract Type ViewModelType { get; }

		protected override void OnCreate(Bundle bundle)
		{
			MvxAndroidSetupSingleton.EnsureInitialized(this);
			if (ViewModel == null)
				ViewModel = MvxAndroidViewPresenter.LoadViewModel(Intent, ViewModelType);
			base.OnCreate(bundle);
		}

		public override void SetContentView(int layoutResId)
		{
			SetContentView(this.BindingInflate(layoutResId, null));
		}
	}

	public class MvxActivity<TViewModel> : MvxActivity where TViewModel : class, IMvxViewModel
	{
		public new TViewModel ViewModel
		{
			get { return (TViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected override Type ViewModelType => typeof(TViewModel);
	}
}

namespace MvvmCross.Droid.Support.V4
{
	using MvvmCross.Droid.Views;

	public class MvxFragmentActivity<TViewModel> : Android.Support.V4.App.FragmentActivity, IMvxAndroidView where TViewModel : class, IMvxViewModel
	{
		IMvxViewModel IMvxAndroidView.ViewModel
		{
			get { return ViewModel; }
			set { ViewModel = (TViewModel)value; }
		}

		public TViewModel ViewModel { get; set; }

		protected override void OnCreate(Bundle bundle)
		{
			MvxAndroidSetupSingleton.EnsureInitialized(this);
			if (ViewModel == null)
				ViewModel = (TViewModel)MvxAndroidViewPresenter.LoadViewModel(Intent, typeof(TViewModel));
			base.OnCreate(bundle);
		}

		public override void SetContentView(int layoutResId)
		{
			SetContentView(this.BindingInflate(layoutResId, null));
		}
	}

	public class MvxFragment : Android.Support.V4.App.Fragment
	{
		public IMvxViewModel ViewModel { get; set; }
	}

	public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
	{
		public new TViewModel ViewModel
		{
			get { return (TViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}
	}
}

namespace MvvmCross.Binding.Droid.BindingContext
{
	using MvvmCross.Droid.Support.V4;
	using MvvmCross.Droid.Views;

	public static class MvxBindingContextOwnerExtensions
	{
		/// <summary>Inflates the layout with its local:MvxBind bindings to the activity's view model.</summary>
		public static View BindingInflate(this Activity activity, int resourceId, ViewGroup viewGroup)
		{
			return MvxBindingEngine.Inflate(activity, resourceId, viewGroup, (activity as IMvxAndroidView)?.ViewModel);
		}

		/// <summary>Inflates the layout with its local:MvxBind bindings to the fragment's view model.</summary>
		public static View BindingInflate(this MvxFragment fragment, int resourceId, ViewGroup viewGroup)
		{
			return MvxBindingEngine.Inflate(fragment.Activity, resourceId, viewGroup, fragment.ViewModel);
		}
	}
}
