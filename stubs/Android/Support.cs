// Stand-in for Xamarin.Android.Support.v4: Android.Support.V4.App (Fragment, FragmentActivity and its
// FragmentManager: transactions committed to the UI thread run the fragment lifecycle and put the fragment's
// view into its container; the back stack; FragmentStatePagerAdapter), Android.Support.V4.View (ViewPager),
// Android.Support.V4.Widget (DrawerLayout) and Android.Support.V4.Content (WakefulBroadcastReceiver).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public class Fragment : Java.Lang.Object
	{
		internal const int Initializing = 0, Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;
		internal int State;
		internal bool InLayout;

		public Fragment()
		{
		}

		public FragmentActivity Activity { get; internal set; }
		public FragmentManager FragmentManager { get; internal set; }
		public View View { get; internal set; }
		public string Tag { get; internal set; }
		public int Id { get; internal set; }
		public bool RetainInstance { get; set; }
		public bool IsAdded { get; internal set; }
		public bool IsResumed { get; internal set; }
		public Resources Resources => (Activity ?? throw new InvalidOperationException("Fragment " + GetType().Name + " not attached to Activity")).Resources;

		public virtual void OnAttach(Android.App.Activity activity)
		{
		}

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

		public virtual void OnViewCreated(View view, Bundle savedInstanceState)
		{
		}

		public virtual void OnActivityCreated(Bundle savedInstanceState)
		{
		}

		public virtual void OnStart()
		{
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnStop()
		{
		}

		public virtual void OnDestroyView()
		{
		}

		public virtual void OnDestroy()
		{
		}

		public virtual void OnDetach()
		{
		}

		public virtual void OnLowMemory()
		{
		}

		public virtual void OnSaveInstanceState(Bundle outState)
		{
		}
	}

	public class FragmentActivity : Android.App.Activity
	{
		FragmentManager manager;

		public FragmentActivity()
		{
		}

		public FragmentManager SupportFragmentManager => manager ?? (manager = new FragmentManager(this));

		/// <summary>Pops the fragment back stack first, else finishes.</summary>
		public override void OnBackPressed()
		{
			if (!SupportFragmentManager.PopBackStackImmediate())
				base.OnBackPressed();
		}

		internal override void DispatchFragments(int state) => SupportFragmentManager.MoveAll(state);
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly FragmentActivity activity;
		readonly List<Fragment> added = new List<Fragment>();
		readonly List<List<FragmentTransaction.Op>> backStack = new List<List<FragmentTransaction.Op>>();
		int state = Fragment.Created;

		internal FragmentManager(FragmentActivity activity)
		{
			this.activity = activity;
		}

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

		public Fragment FindFragmentByTag(string tag) =>
			added.LastOrDefault(f => f.Tag == tag) ?? backStack.SelectMany(ops => ops).Select(op => op.Fragment).LastOrDefault(f => f.Tag == tag);

		public Fragment FindFragmentById(int id) => added.LastOrDefault(f => f.Id == id);

		/// <summary>Undoes the last transaction that was added to the back stack; false when there is none.</summary>
		public bool PopBackStackImmediate()
		{
			if (backStack.Count == 0)
				return false;
			var ops = backStack[backStack.Count - 1];
			backStack.RemoveAt(backStack.Count - 1);
			foreach (var op in Enumerable.Reverse(ops))
				if (op.Kind == FragmentTransaction.Kind.Add)
					Remove(op.Fragment, false);
				else
					Add(op.Fragment, op.ContainerId, op.Tag);
			return true;
		}

		internal void Execute(List<FragmentTransaction.Op> ops, bool addToBackStack)
		{
			var done = new List<FragmentTransaction.Op>();
			foreach (var op in ops)
			{
				if (op.Kind == FragmentTransaction.Kind.Replace)
					foreach (var old in added.Where(f => f.Id == op.ContainerId && f != op.Fragment).ToList())
					{
						Remove(old, addToBackStack);
						done.Add(new FragmentTransaction.Op(FragmentTransaction.Kind.Remove, old.Id, old, old.Tag));
					}
				if (!added.Contains(op.Fragment))
				{
					Add(op.Fragment, op.ContainerId, op.Tag);
					done.Add(new FragmentTransaction.Op(FragmentTransaction.Kind.Add, op.ContainerId, op.Fragment, op.Tag));
				}
			}
			if (addToBackStack)
				backStack.Add(done);
		}

		/// <summary>A &lt;fragment&gt; element: created and its view made at once; the rest follows the activity.</summary>
		internal View InflateFragment(Fragment fragment, int id, string tag, ViewGroup parent)
		{
			fragment.InLayout = true;
			Add(fragment, id, tag);
			MoveTo(fragment, Fragment.Created);
			fragment.View = fragment.OnCreateView(activity.LayoutInflater, parent, null) ?? new Android.Widget.FrameLayout(activity);
			fragment.OnViewCreated(fragment.View, null);
			return fragment.View;
		}

		/// <summary>The activity's lifecycle reaches its fragments.</summary>
		internal void MoveAll(int newState)
		{
			state = newState;
			foreach (var fragment in added.ToList())
				MoveTo(fragment, newState);
			if (newState == Fragment.Initializing)
				foreach (var fragment in backStack.SelectMany(ops => ops).Select(op => op.Fragment).Distinct().ToList())
					MoveTo(fragment, Fragment.Initializing);
		}

		void Add(Fragment fragment, int containerId, string tag)
		{
			if (added.Contains(fragment))
				return;
			fragment.Id = containerId;
			fragment.Tag = tag ?? fragment.Tag;
			fragment.FragmentManager = this;
			fragment.IsAdded = true;
			added.Add(fragment);
			if (!fragment.InLayout)
				MoveTo(fragment, state);
		}

		/// <summary>Kept (view destroyed) for the back stack, else destroyed.</summary>
		void Remove(Fragment fragment, bool keep)
		{
			added.Remove(fragment);
			fragment.IsAdded = false;
			MoveTo(fragment, keep ? Fragment.Created : Fragment.Initializing);
		}

		void MoveTo(Fragment f, int target)
		{
			while (f.State < target)
			{
				switch (f.State)
				{
					case Fragment.Initializing:
						f.Activity = activity;
						f.OnAttach(activity);
						// OnCreate, and later OnActivityCreated, always get a null bundle, and
						// OnSaveInstanceState is never called, so no fragment state comes back.
						// Android passes the saved state when it recreates a fragment.
						f.OnCreate(null);
						break;
					case Fragment.Created:
						if (f.View == null)
							CreateView(f);
						f.OnActivityCreated(null);
						break;
					case Fragment.ActivityCreated:
						f.OnStart();
						break;
					case Fragment.Started:
						f.IsResumed = true;
						f.OnResume();
						break;
				}
				f.State++;
			}
			while (f.State > target)
			{
				switch (f.State)
				{
					case Fragment.Resumed:
						f.OnPause();
						f.IsResumed = false;
						break;
					case Fragment.Started:
						f.OnStop();
						break;
					case Fragment.ActivityCreated:
						f.OnDestroyView();
						(f.View?.Parent as ViewGroup)?.RemoveView(f.View);
						f.View = null;
						f.InLayout = false;
						break;
					case Fragment.Created:
						f.OnDestroy();
						f.OnDetach();
						f.Activity = null;
						break;
				}
				f.State--;
			}
		}

		void CreateView(Fragment f)
		{
			var container = activity.FindViewById<ViewGroup>(f.Id)
				?? throw new InvalidOperationException("No view found for id 0x" + f.Id.ToString("x") + " for fragment " + f.GetType().Name);
			var view = f.OnCreateView(activity.LayoutInflater, container, null);
			f.View = view;
			if (view != null)
			{
				container.AddView(view);
				f.OnViewCreated(view, null);
			}
		}
	}

	/// <summary>Collects operations; Commit runs them on the UI thread.</summary>
	public class FragmentTransaction : Java.Lang.Object
	{
		internal enum Kind
		{
			Add,
			Remove,
			Replace
		}

		internal sealed class Op
		{
			public Op(Kind kind, int containerId, Fragment fragment, string tag)
			{
				Kind = kind;
				ContainerId = containerId;
				Fragment = fragment;
				Tag = tag;
			}

			public Kind Kind { get; }
			public int ContainerId { get; }
			public Fragment Fragment { get; }
			public string Tag { get; }
		}

		readonly FragmentManager manager;
		readonly List<Op> ops = new List<Op>();
		bool addToBackStack;

		internal FragmentTransaction(FragmentManager manager)
		{
			this.manager = manager;
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => With(Kind.Replace, containerViewId, fragment, tag);

		public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

		public FragmentTransaction AddToBackStack(string name)
		{
			addToBackStack = true;
			return this;
		}

		/// <summary>
		/// Commit always returns 0 in this stub. The support library returns the back stack entry's
		/// identifier after AddToBackStack, and a negative number otherwise.
		/// </summary>
		public int Commit()
		{
			var work = ops.ToList();
			var back = addToBackStack;
			Device.Post(() => manager.Execute(work, back));
			return 0;
		}

		FragmentTransaction With(Kind kind, int containerId, Fragment fragment, string tag)
		{
			ops.Add(new Op(kind, containerId, fragment, tag));
			return this;
		}
	}

	/// <summary>Shows the page's fragment (GetItem) in the pager, replacing the page before.</summary>
	public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		readonly FragmentManager manager;

		protected FragmentStatePagerAdapter(FragmentManager fm)
		{
			manager = fm;
		}

		public abstract Fragment GetItem(int position);

		/// <summary>
		/// Only the current page is shown, replacing the one before, so no neighbouring page is
		/// built ahead and no fragment state is saved. The library's adapter keeps off-screen pages
		/// and saves the state of the fragments it removes.
		/// </summary>
		internal override void ShowPage(Android.Support.V4.View.ViewPager pager, int position)
		{
			manager.BeginTransaction().Replace(pager.Id, GetItem(position)).Commit();
		}
	}
}

namespace Android.Support.V4.View
{
	using View = Android.Views.View;

	public abstract class PagerAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }

		internal virtual void ShowPage(ViewPager pager, int position)
		{
		}
	}

	/// <summary>Shows one page at a time: the first when the adapter is set, another when CurrentItem is set (a swipe).</summary>
	[Register("android/support/v4/view/ViewPager")]
	public class ViewPager : ViewGroup
	{
		PagerAdapter adapter;

		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public PagerAdapter Adapter
		{
			get { return adapter; }
			set
			{
				adapter = value;
				CurrentItem = 0;
				if (value != null && value.Count > 0)
					Post(() => Show(0));
			}
		}

		public int CurrentItem { get; private set; }

		public event EventHandler<PageScrolledEventArgs> PageScrolled;

		/// <summary>
		/// smoothScroll is ignored, and PageScrolled fires once with a zero offset. The library
		/// raises it again and again while a page scrolls.
		/// </summary>
		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (adapter != null && item >= 0 && item < adapter.Count)
				Show(item);
		}

		void Show(int position)
		{
			CurrentItem = position;
			adapter.ShowPage(this, position);
			PageScrolled?.Invoke(this, new PageScrolledEventArgs(position, 0, 0));
		}

		public class PageScrolledEventArgs : EventArgs
		{
			public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
			{
				Position = position;
				PositionOffset = positionOffset;
				PositionOffsetPixels = positionOffsetPixels;
			}

			public int Position { get; }
			public float PositionOffset { get; }
			public int PositionOffsetPixels { get; }
		}
	}
}

namespace Android.Support.V4.Widget
{
	using View = Android.Views.View;

	/// <summary>Children with a layout_gravity are drawers: invisible until opened.</summary>
	[Register("android/support/v4/widget/DrawerLayout")]
	public class DrawerLayout : ViewGroup
	{
		readonly HashSet<View> open = new HashSet<View>();

		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// Any layout_gravity marks a drawer here. The library counts a child as a drawer only if
		/// its gravity is left, right, start or end.
		/// </summary>
		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) =>
			new LayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height")) { IsDrawer = attrs?.GetAttributeValue(null, "layout_gravity") != null };

		public override void AddView(View child, int index)
		{
			base.AddView(child, index);
			if ((child.LayoutParameters as LayoutParams)?.IsDrawer == true && !open.Contains(child))
				child.Visibility = ViewStates.Invisible;
		}


		/// <summary>
		/// The view opens at once, with no animation and no check. The library throws when the view
		/// is not a drawer.
		/// </summary>
		public void OpenDrawer(View drawerView)
		{
			open.Add(drawerView);
			drawerView.Visibility = ViewStates.Visible;
		}

		public void CloseDrawer(View drawerView)
		{
			if (open.Remove(drawerView))
				drawerView.Visibility = ViewStates.Invisible;
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public bool IsDrawer { get; set; }
		}
	}
}

namespace Android.Support.V4.Content
{
	public abstract class WakefulBroadcastReceiver : BroadcastReceiver
	{
		/// <summary>
		/// Only starts the service. The library also takes a wake lock, which stays held until
		/// CompleteWakefulIntent releases it.
		/// </summary>
		public static ComponentName StartWakefulService(Context context, Intent intent) => context.StartService(intent);

		/// <summary>
		/// Always true here. The library returns false when the intent carries no wake lock.
		/// </summary>
		public static bool CompleteWakefulIntent(Intent intent) => true;
	}
}
