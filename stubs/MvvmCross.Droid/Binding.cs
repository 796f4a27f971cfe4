// Stand-in for MvvmCross 4's data binding on Android: target bindings, their factory registry,
// value converters found by name, and the inflation of layouts whose views carry local:MvxBind.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Views;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding
{
	/// <summary>
	/// Only OneWay is defined in this stub, whereas MvvmCross's MvxBindingMode also has Default,
	/// TwoWay, OneTime and OneWayToSource.
	/// </summary>
	public enum MvxBindingMode
	{
		OneWay
	}
}

namespace MvvmCross.Binding.Bindings.Target
{
	/// <summary>
	/// This stub's interface has no ValueChanged event, SubscribeToEvents or Dispose, unlike
	/// MvvmCross's IMvxTargetBinding, so a custom binding here can only carry values from the
	/// source to the view.
	/// </summary>
	public interface IMvxTargetBinding
	{
		Type TargetType { get; }
		MvxBindingMode DefaultMode { get; }
		void SetValue(object value);
	}
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
	using MvvmCross.Binding.Bindings.Target;

	public interface IMvxTargetBindingFactory
	{
		Type TargetType { get; }
		string TargetName { get; }
		IMvxTargetBinding CreateBinding(object target);
	}

	public interface IMvxTargetBindingFactoryRegistry
	{
		void RegisterFactory(IMvxTargetBindingFactory factory);
	}

	public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
	{
		public readonly List<IMvxTargetBindingFactory> Factories = new List<IMvxTargetBindingFactory>();

		public void RegisterFactory(IMvxTargetBindingFactory factory) => Factories.Add(factory);

		/// <summary>The custom binding registered for this target and name, if any.</summary>
		public IMvxTargetBinding TryCreateBinding(object target, string targetName)
		{
			// The first factory in registration order whose name matches and whose type the target
			// is an instance of wins. MvvmCross instead prefers the factory registered for the
			// most derived type, starting at the target's own type and moving to its base types.
			return Factories.FirstOrDefault(f => f.TargetName == targetName && f.TargetType.IsInstanceOfType(target))?.CreateBinding(target);
		}
	}

	public class MvxCustomBindingFactory<TTarget> : IMvxTargetBindingFactory where TTarget : class
	{
		readonly Func<TTarget, IMvxTargetBinding> factory;

		public MvxCustomBindingFactory(string targetName, Func<TTarget, IMvxTargetBinding> factory)
		{
			TargetName = targetName;
			this.factory = factory;
		}

		public Type TargetType => typeof(TTarget);
		public string TargetName { get; private set; }
		public IMvxTargetBinding CreateBinding(object target) => factory((TTarget)target);
	}
}

namespace MvvmCross.Binding.Droid.Target
{
	using MvvmCross.Binding.Bindings.Target;

	public abstract class MvxAndroidTargetBinding : IMvxTargetBinding
	{
		protected MvxAndroidTargetBinding(object target)
		{
			Target = target;
		}

		protected object Target { get; private set; }

		public abstract Type TargetType { get; }

		public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

		public virtual void SetValue(object value) => SetValueImpl(Target, value);

		protected abstract void SetValueImpl(object target, object value);
	}
}

namespace MvvmCross.Binding.Droid
{
	using System.Collections;
	using System.ComponentModel;
	using System.Globalization;
	using System.Runtime.CompilerServices;
	using System.Windows.Input;
	using Android.Graphics;
	using Android.Util;
	using Android.Widget;
	using MvvmCross.Binding.Bindings.Target;
	using MvvmCross.Binding.Droid.Views;
	using MvvmCross.Core.ViewModels;
	using MvvmCross.Platform;
	using MvvmCross.Platform.UI;

	/// <summary>Inflates layouts and binds the local:MvxBind of their views to a data context.</summary>
	public static class MvxBindingEngine
	{
		static readonly Dictionary<string, IMvxValueConverter> converters = new Dictionary<string, IMvxValueConverter>();
		static readonly ConditionalWeakTable<View, List<MvxViewBinding>> bindings = new ConditionalWeakTable<View, List<MvxViewBinding>>();

		static MvxBindingEngine()
		{
			LayoutInflater.Register("MvxListView", (context, attrs) => new MvxListView(context, attrs));
			LayoutInflater.Register("Mvx.MvxListView", (context, attrs) => new MvxListView(context, attrs));
		}

		/// <summary>Value converters by class name less "ValueConverter" or "Converter".</summary>
		public static void RegisterValueConverters(params Assembly[] assemblies)
		{
			foreach (var type in assemblies.Distinct().SelectMany(a => a.GetTypes()).Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
			{
				var name = type.Name.StartsWith("Mvx") ? type.Name.Substring(3) : type.Name;
				name = name.EndsWith("ValueConverter") ? name.Substring(0, name.Length - 14) : name.EndsWith("Converter") ? name.Substring(0, name.Length - 9) : name;
				lock (converters)
					converters[name] = (IMvxValueConverter)Activator.CreateInstance(type);
			}
		}

		public static IMvxValueConverter FindConverter(string name)
		{
			lock (converters)
				return converters.TryGetValue(name, out var converter) ? converter : throw new KeyNotFoundException("No value converter named " + name);
		}

		public static View Inflate(Context context, int resourceId, ViewGroup viewGroup, object dataContext)
		{
			return new LayoutInflater(context) { Factory = new BindingFactory(dataContext) }.Inflate(resourceId, viewGroup);
		}

		/// <summary>Binds a view to the data context as "Target Path[, Key=Value...]; ..." says.</summary>
		public static void Bind(View view, object dataContext, string spec)
		{
			var list = bindings.GetOrCreateValue(view);
			foreach (var part in spec.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0))
				list.Add(new MvxViewBinding(view, dataContext, part));
		}

		/// <summary>A literal of a binding: 'text', true/false, a whole number (long), a decimal, else the text.</summary>
		internal static object Literal(string text)
		{
			text = text.Trim();
			if (text.Length > 1 && (text[0] == '\'' || text[0] == '"') && text[text.Length - 1] == text[0])
				return text.Substring(1, text.Length - 2);
			if (bool.TryParse(text, out var flag))
				return flag;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
				return number;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var real))
				return real;
			return text;
		}

		sealed class BindingFactory : Java.Lang.Object, LayoutInflater.IFactory
		{
			readonly object dataContext;

			public BindingFactory(object dataContext)
			{
				this.dataContext = dataContext;
			}

			public View OnCreateView(string name, Context context, IAttributeSet attrs)
			{
				var view = new LayoutInflater(context).CreateView(name, context, attrs);
				var spec = attrs.GetAttributeValue(null, "MvxBind");
				if (spec != null)
					Bind(view, dataContext, spec);
				return view;
			}
		}
	}

	/// <summary>One binding of a view's target to a property path: follows the path's changes, and back for two-way targets.</summary>
	public class MvxViewBinding
	{
		readonly View view;
		readonly object source;
		readonly string target;
		readonly string[] path;
		readonly IMvxValueConverter converter;
		readonly object converterParameter, commandParameter;
		readonly IMvxTargetBinding custom;
		readonly List<INotifyPropertyChanged> observed = new List<INotifyPropertyChanged>();
		object command;
		bool updating;

		public MvxViewBinding(View view, object source, string spec)
		{
			this.view = view;
			this.source = source;
			var parts = spec.Split(',');
			var head = parts[0].Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			target = head[0];
			path = head.Length < 2 || head[1].Trim() == "." ? new string[0] : head[1].Trim().Split('.');
			foreach (var option in parts.Skip(1).Select(p => p.Split(new[] { '=' }, 2)))
			{
				var key = option[0].Trim();
				if (key == "Converter")
					converter = MvxBindingEngine.FindConverter(option[1].Trim());
				else if (key == "ConverterParameter")
					converterParameter = MvxBindingEngine.Literal(option[1]);
				else if (key == "CommandParameter")
					commandParameter = MvxBindingEngine.Literal(option[1]);
			}
			Mvx.TryResolve(out IMvxTargetBindingFactoryRegistry registry);
			custom = (registry as MvxTargetBindingFactoryRegistry)?.TryCreateBinding(view, target);

			if (target == "Click")
				view.Click += (s, e) => Execute(command, commandParameter);
			else if (target == "Text" && view is EditText edit)
				edit.TextChanged += (s, e) => SetSource(edit.Text);
			else if (target == "Checked" && view is CompoundButton button)
				button.CheckedChange += (s, e) => SetSource(button.Checked);
			Attach();
		}

		static void Execute(object command, object parameter)
		{
			if (command is ICommand c && c.CanExecute(parameter))
				c.Execute(parameter);
		}

		/// <summary>Walks the path, listening to each object on it, and sets the target.</summary>
		void Attach()
		{
			foreach (var o in observed)
				o.PropertyChanged -= OnPropertyChanged;
			observed.Clear();
			var value = source;
			foreach (var name in path)
			{
				if (value is INotifyPropertyChanged notifying)
				{
					notifying.PropertyChanged += OnPropertyChanged;
					observed.Add(notifying);
				}
				if (value != null)
					value = (value.GetType().GetProperty(name) ?? throw new InvalidOperationException($"{value.GetType().Name} has no property {name} to bind")).GetValue(value);
			}
			SetTarget(value);
		}

		void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var index = observed.IndexOf((INotifyPropertyChanged)sender);
			if (index >= 0 && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == path[index]))
				Attach();
		}

		void SetTarget(object value)
		{
			if (target == "Click")
			{
				command = value;
				return;
			}
			try
			{
				if (converter != null)
					value = converter.Convert(value, typeof(object), converterParameter, CultureInfo.CurrentUICulture);
			}
			catch (Exception e)
			{
				// as in MvvmCross, a failing converter leaves the target as it is
				Mvx.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Warning, "Problem converting {0} for {1}: {2}", path.LastOrDefault(), target, e.Message);
				return;
			}
			updating = true;
			try
			{
				if (custom != null)
					custom.SetValue(value);
				else
					SetViewProperty(view, target, value);
			}
			finally
			{
				updating = false;
			}
		}

		void SetSource(object value)
		{
			if (updating || path.Length == 0)
				return;
			var owner = source;
			foreach (var name in path.Take(path.Length - 1))
				owner = owner?.GetType().GetProperty(name)?.GetValue(owner);
			var property = owner?.GetType().GetProperty(path[path.Length - 1]);
			if (converter != null)
				value = converter.ConvertBack(value, property.PropertyType, converterParameter, CultureInfo.CurrentUICulture);
			property?.SetValue(owner, MvxParameters.ToType(value, property.PropertyType));
		}

		static void SetViewProperty(View view, string target, object value)
		{
			switch (target)
			{
				case "Visibility":
					view.Visibility = value is ViewStates state ? state : value is MvxVisibility visibility
						? (visibility == MvxVisibility.Visible ? ViewStates.Visible : ViewStates.Gone)
						: true.Equals(value) ? ViewStates.Visible : ViewStates.Gone;
					break;
				case "TextColor":
					((TextView)view).SetTextColor(ToColor(value));
					break;
				case "BackgroundColor":
					view.SetBackgroundColor(ToColor(value));
					break;
				case "DrawableName":
					((ImageView)view).SetImageResource(string.IsNullOrEmpty((string)value) ? 0 : view.Resources.GetIdentifier(((string)value).ToLowerInvariant(), "drawable", view.Context.PackageName));
					break;
				default:
					var property = view.GetType().GetProperty(target) ?? throw new InvalidOperationException($"{view.GetType().Name} has no binding target {target}");
					property.SetValue(view, property.PropertyType == typeof(string) ? value?.ToString() : MvxParameters.ToType(value, property.PropertyType));
					break;
			}
		}

		static Color ToColor(object value)
		{
			return value is Color color ? color : value is MvxColor mvx ? Color.Argb(mvx.A, mvx.R, mvx.G, mvx.B) : new Color(0);
		}
	}
}

namespace MvvmCross.Binding.Droid.Views
{
	using System.Collections;
	using System.Collections.Specialized;
	using System.Windows.Input;
	using Android.Util;
	using Android.Widget;

	/// <summary>A list whose rows are its item template bound to each item of ItemsSource.</summary>
	public class MvxListView : ListView
	{
		IEnumerable itemsSource;

		public MvxListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var template = attrs?.GetAttributeValue(null, "MvxItemTemplate");
			ItemTemplateId = template == null ? 0 : Resources.GetIdentifier(template.Substring(template.IndexOf('/') + 1), "layout", context.PackageName);
			base.ItemClick += (s, e) =>
			{
				var item = GetItem(e.Position);
				if (ItemClick != null && ItemClick.CanExecute(item))
					ItemClick.Execute(item);
			};
		}

		public int ItemTemplateId { get; set; }

		/// <summary>Executed with the tapped row's item.</summary>
		public new ICommand ItemClick { get; set; }

		public IEnumerable ItemsSource
		{
			get { return itemsSource; }
			set
			{
				if (itemsSource is INotifyCollectionChanged old)
					old.CollectionChanged -= OnCollectionChanged;
				itemsSource = value;
				if (itemsSource is INotifyCollectionChanged changing)
					changing.CollectionChanged += OnCollectionChanged;
				Adapter = new MvxAdapter(this);
			}
		}

		public object GetItem(int position) => itemsSource?.Cast<object>().ElementAtOrDefault(position);

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ((MvxAdapter)Adapter).NotifyDataSetChanged();

		sealed class MvxAdapter : BaseAdapter
		{
			readonly MvxListView list;

			public MvxAdapter(MvxListView list)
			{
				this.list = list;
			}

			public override int Count => list.itemsSource?.Cast<object>().Count() ?? 0;
			public override Java.Lang.Object GetItem(int position) => null;
			public override long GetItemId(int position) => position;
			/// <summary>
			/// convertView is ignored in this stub, so each row is inflated and bound anew every
			/// time it is shown. MvvmCross's adapter reuses the recycled row view and rebinds it to
			/// the new item.
			/// </summary>
			public override View GetView(int position, View convertView, ViewGroup parent) => MvxBindingEngine.Inflate(list.Context, list.ItemTemplateId, null, list.GetItem(position));
		}
	}
}
