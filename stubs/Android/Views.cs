// Stand-in for Mono.Android's views: Android.Views (View, ViewGroup, layout params, Window, display),
// Android.Widget (text views, buttons, switches, images, layouts, lists and adapters, Toast) and Android.Text.
// Views hold their properties and raise their events; they draw nothing and are as wide as the screen unless
// their layout params give a size.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	[Flags]
	public enum GravityFlags
	{
		Top = 48
	}

	public interface IViewParent
	{
	}

	public class View : Java.Lang.Object
	{
		static View focused;

		public View(Context context)
		{
			Context = context;
		}

		/// <summary>Reads android:id and android:visibility.</summary>
		public View(Context context, IAttributeSet attrs) : this(context)
		{
			Id = Resources.IdOf(attrs?.GetAttributeValue(null, "id"));
			var visibility = attrs?.GetAttributeValue(null, "visibility");
			Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
		}

		public Context Context { get; }
		public Resources Resources => Android.Content.Res.Resources.For(Context);
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public string ContentDescription { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public IViewParent Parent { get; internal set; }
		public int BackgroundResource { get; private set; }

		/// <summary>Visible, and so are all its parents.</summary>
		public bool IsShown => Visibility == ViewStates.Visible && (!(Parent is View parent) || parent.IsShown);

		/// <summary>
		/// Width and Height come from the layout params, else from the screen size, since nothing
		/// is measured. On Android they are the laid-out size, which is 0 before the first layout.
		/// </summary>
		public virtual int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : Device.ScreenWidth;
		public virtual int Height => LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : Device.ScreenHeight;

		public event EventHandler Click;

		public bool HasOnClickListeners => Click != null;
		public event EventHandler<FocusChangeEventArgs> FocusChange;
#pragma warning disable CS0067 // never raised: nothing is laid out
		public event EventHandler<LayoutChangeEventArgs> LayoutChange;
#pragma warning restore CS0067

		/// <summary>A tap: raises Click (what a tap on the screen does).</summary>
		public virtual bool PerformClick()
		{
			Click?.Invoke(this, EventArgs.Empty);
			return Click != null;
		}

		/// <summary>Takes the focus from the view that has it; both hear of it through FocusChange.</summary>
		public bool RequestFocus()
		{
			// Any view takes the focus and gets true here. Android returns false, and leaves the
			// focus where it was, for a view that is not focusable or not visible.
			var old = focused;
			if (old == this)
				return true;
			focused = this;
			old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
			FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
			return true;
		}

		public bool Post(Action action)
		{
			Device.Post(action);
			return true;
		}

		public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;

		internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

		public void SetBackgroundResource(int resid)
		{
			BackgroundResource = resid;
		}

		public Color BackgroundColor { get; private set; }

		public void SetBackgroundColor(Color color)
		{
			BackgroundColor = color;
		}

		public void SetWillNotDraw(bool willNotDraw)
		{
		}

		protected virtual void OnDraw(Canvas canvas)
		{
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus)
			{
				HasFocus = hasFocus;
			}

			public bool HasFocus { get; }
		}

		/// <summary>Never raised: nothing is laid out.</summary>
		public class LayoutChangeEventArgs : EventArgs
		{
		}
	}

	public class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public int ChildCount => children.Count;

		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

		public void AddView(View child) => AddView(child, -1);

		public virtual void AddView(View child, int index)
		{
			// A child that already has a parent is moved here, where Android throws
			// IllegalStateException and asks for removeView first. An index past the end also
			// appends here, where Android throws.
			if (child.Parent is ViewGroup old)
				old.RemoveView(child);
			if (child.LayoutParameters == null)
				child.LayoutParameters = GenerateLayoutParams(null);
			children.Insert(index < 0 || index > children.Count ? children.Count : index, child);
			child.Parent = this;
		}

		public void RemoveView(View view)
		{
			if (children.Remove(view))
				view.Parent = null;
		}

		public void RemoveAllViews()
		{
			foreach (var child in children)
				child.Parent = null;
			children.Clear();
		}

		/// <summary>The layout params that children get from their element's layout_width and layout_height.</summary>
		public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height"));

		internal static int Size(IAttributeSet attrs, string name)
		{
			var value = attrs?.GetAttributeValue(null, name);
			if (value == null || value == "wrap_content")
				return LayoutParams.WrapContent;
			if (value == "match_parent" || value == "fill_parent")
				return LayoutParams.MatchParent;
			// Units are dropped, so "16dp" gives 16 pixels, while Android scales dp and sp by
			// screen density. A missing layout_width or layout_height gives WrapContent here,
			// where Android throws.
			return int.TryParse(new string(value.TakeWhile(char.IsDigit).ToArray()), out var size) ? size : LayoutParams.WrapContent;
		}

		internal override View FindViewTraversal(int id)
		{
			if (id == Id)
				return this;
			foreach (var child in children)
			{
				var found = child.FindViewTraversal(id);
				if (found != null)
					return found;
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height)
			{
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}

	/// <summary>An activity's window: DecorView holds its content view.</summary>
	public class Window : Java.Lang.Object
	{
		public Window(Context context)
		{
			Context = context;
			DecorView = new Android.Widget.FrameLayout(context);
		}

		public Context Context { get; }
		public Android.Widget.FrameLayout DecorView { get; }
	}

	public interface IWindowManager : Android.Runtime.IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	sealed class WindowManager : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay => new Display();
	}

	public class Display : Java.Lang.Object
	{
		public void GetSize(Point outSize)
		{
			outSize.X = Device.ScreenWidth;
			outSize.Y = Device.ScreenHeight;
		}
	}
}

namespace Android.Views.Animations
{
	/// <summary>Declared so that the app's using of Android.Views.Animations resolves; nothing animates.</summary>
	public class Animation : Java.Lang.Object
	{
	}
}

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		/// <summary>
		/// start, before and after are dropped. Mono.Android's event args expose them as Start,
		/// BeforeCount and AfterCount.
		/// </summary>
		public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
		{
			Text = text;
		}

		public IEnumerable<char> Text { get; }
	}
}

namespace Android.Widget
{
	public enum ToastLength
	{
		Long = 1
	}

	/// <summary>Show() adds the text to Device.Toasts.</summary>
	public class Toast : Java.Lang.Object
	{
		Toast(string text)
		{
			Text = text;
		}

		public string Text { get; }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

		public void Show()
		{
			lock (Device.Toasts)
				Device.Toasts.Add(Text);
		}
	}

	public class TextView : View
	{
		string text = "";

		/// <summary>Reads android:text and android:hint (literal or @string/name).</summary>
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			text = Resources.Resolve(attrs?.GetAttributeValue(null, "text")) ?? "";
			Hint = Resources.Resolve(attrs?.GetAttributeValue(null, "hint"));
		}

		/// <summary>Raises TextChanged when it changes.</summary>
		public string Text
		{
			get { return text; }
			set
			{
				var old = text;
				text = value ?? "";
				// TextChanged fires only when the text differs. Android's SetText notifies its
				// listeners on every call, even with the same text.
				if (old != text)
					TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(text, 0, old.Length, text.Length));
			}
		}

		public string Hint { get; set; }
		public Color TextColor { get; private set; }
		public Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];

		public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

		public void SetTextColor(Color color)
		{
			TextColor = color;
		}

		public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom)
		{
			CompoundDrawables = new[] { start, top, end, bottom };
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class Button : TextView
	{
		public Button(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class CheckedTextView : TextView
	{
		public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	/// <summary>A tap toggles Checked, which raises CheckedChange when it changes.</summary>
	public class CompoundButton : Button
	{
		bool isChecked;

		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			isChecked = attrs?.GetAttributeValue(null, "checked") == "true";
		}

		public bool Checked
		{
			get { return isChecked; }
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public override bool PerformClick()
		{
			Checked = !Checked;
			base.PerformClick();
			// Always returns true here. Android returns whether a click listener handled the
			// click.
			return true;
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; }
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class Switch : CompoundButton
	{
		public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// A plain property here: it is not clamped to a maximum, and on a SeekBar it raises no
		/// ProgressChanged. Android clamps the value to 0..Max and notifies the listener.
		/// </summary>
		public int Progress { get; set; }
	}

	public class SeekBar : ProgressBar
	{
		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

#pragma warning disable CS0067 // nobody drags it
		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
#pragma warning restore CS0067

		public class ProgressChangedEventArgs : EventArgs
		{
		}
	}

	/// <summary>Keeps the image it was given as its Drawable (a BitmapDrawable for a bitmap).</summary>
	public class ImageView : View
	{
		public ImageView(Context context) : base(context)
		{
		}

		/// <summary>Reads android:src.</summary>
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var src = Resources.IdOf(attrs?.GetAttributeValue(null, "src"));
			if (src != 0)
				SetImageResource(src);
		}

		public Drawable Drawable { get; private set; }

		public void SetImageResource(int resId)
		{
			Drawable = Resources.GetDrawable(resId);
		}

		public void SetImageBitmap(Bitmap bm)
		{
			Drawable = bm == null ? null : new BitmapDrawable(bm);
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height"));

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public GravityFlags Gravity { get; set; }
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height"));

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}
		}
	}

	public enum LayoutRules
	{
		Below = 3
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height"));

		/// <summary>Keeps its rules (verb -> anchor id).</summary>
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public Dictionary<LayoutRules, int> Rules { get; } = new Dictionary<LayoutRules, int>();

			public void AddRule(LayoutRules verb, int anchor)
			{
				Rules[verb] = anchor;
			}

			public void RemoveRule(LayoutRules verb)
			{
				Rules.Remove(verb);
			}
		}
	}

	public interface IListAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		readonly List<DataSetObserver> observers = new List<DataSetObserver>();

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public void NotifyDataSetChanged()
		{
			foreach (var observer in observers.ToList())
				observer.OnChanged();
		}

		public void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);

		public void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);
	}

	/// <summary>Its children are the adapter's row views, rebuilt (reusing the old ones) when the adapter's data changes.</summary>
	public class AdapterView : ViewGroup
	{
		readonly Observer observer;
		IListAdapter adapter;

		public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			observer = new Observer(this);
		}

		public IListAdapter Adapter
		{
			get { return adapter; }
			set
			{
				adapter?.UnregisterDataSetObserver(observer);
				adapter = value;
				adapter?.RegisterDataSetObserver(observer);
				Refresh();
			}
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		/// <summary>A tap on a row.</summary>
		public bool PerformItemClick(View view, int position, long id)
		{
			ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
			return ItemClick != null;
		}

		void Refresh()
		{
			var old = Enumerable.Range(0, ChildCount).Select(GetChildAt).ToList();
			var rows = new List<View>();
			// Every row is built and added as a child. Android's ListView builds only the rows on
			// screen and refuses AddView on an AdapterView.
			for (var i = 0; i < (adapter?.Count ?? 0); i++)
				rows.Add(adapter.GetView(i, i < old.Count ? old[i] : null, this));
			RemoveAllViews();
			foreach (var row in rows)
				AddView(row);
		}

		sealed class Observer : DataSetObserver
		{
			readonly AdapterView view;

			public Observer(AdapterView view)
			{
				this.view = view;
			}

			public override void OnChanged() => view.Refresh();
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}
	}

	public class ListView : AdapterView
	{
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// Empty here. Android clears the list's checked items.
		/// </summary>
		public void ClearChoices()
		{
		}
	}
}
