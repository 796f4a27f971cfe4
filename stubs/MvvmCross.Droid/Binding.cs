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
	public enum MvxBindingMode
	{
		Default,
		TwoWay,
		OneWay,
		OneTime,
		OneWayToSource
	}
}

namespace MvvmCross.Binding.Bindings.Target
{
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
	/// <summary>Inflates layouts and binds their views to a view model.</summary>
	public static class MvxBindingEngine
	{
		static readonly Dictionary<string, IMvxValueConverter> converters = new Dictionary<string, IMvxValueConverter>();

		/// <summary>Value converters by class name less "ValueConverter" or "Converter".</summary>
		public static void RegisterValueConverters(params Assembly[] assemblies)
		{
			foreach (var type in assemblies.Distinct().SelectMany(a => a.GetTypes()).Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
			{
				var name = type.Name.EndsWith("ValueConverter") ? type.Name.Substring(0, type.Name.Length - 14) : type.Name.EndsWith("Converter") ? type.Name.Substring(0, type.Name.Length - 9) : type.Name;
				converters[name] = (IMvxValueConverter)Activator.CreateInstance(type);
			}
		}

		public static IMvxValueConverter FindConverter(string name)
		{
			IMvxValueConverter converter;
			return converters.TryGetValue(name, out converter) ? converter : null;
		}

		public static View Inflate(Context context, int resourceId, ViewGroup viewGroup, object dataContext)
		{
			return LayoutInflater.From(context).Inflate(resourceId, viewGroup);
		}
	}
}
