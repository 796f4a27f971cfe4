// Stand-in for MvvmCross 4 (MvvmCross.Platform): the IoC, its registration chain, trace, plugins,
// the main thread, colours, visibility and value converters. Only the members that VelvoVia calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Platform
{
	public static class Mvx
	{
		static readonly Dictionary<Type, Func<object>> resolvers = new Dictionary<Type, Func<object>>();

		public static void ClearAll()
		{
			lock (resolvers) resolvers.Clear();
		}

		public static bool CanResolve<T>() where T : class
		{
			lock (resolvers) return resolvers.ContainsKey(typeof(T));
		}

		public static T Resolve<T>() where T : class
		{
			return (T)Resolve(typeof(T));
		}

		public static object Resolve(Type type)
		{
			object resolved;
			if (!TryResolve(type, out resolved))
				throw new MvxException("Failed to resolve type {0}", type.FullName);
			return resolved;
		}

		public static bool TryResolve<T>(out T resolved) where T : class
		{
			object o;
			TryResolve(typeof(T), out o);
			resolved = o as T;
			return resolved != null;
		}

		public static bool TryResolve(Type type, out object resolved)
		{
			Func<object> resolver;
			lock (resolvers) resolvers.TryGetValue(type, out resolver);
			resolved = resolver?.Invoke();
			return resolved != null;
		}

		public static void RegisterSingleton<T>(T instance) where T : class
		{
			RegisterSingleton(typeof(T), instance);
		}

		public static void RegisterSingleton(Type type, object instance)
		{
			lock (resolvers) resolvers[type] = () => instance;
		}

		/// <summary>
		/// In MvvmCross, a singleton registered with a creator function is built on its first
		/// resolve, and that one object is returned from then on. Here the function itself becomes
		/// the resolver and runs on every resolve. Callers get the same object only if the function
		/// caches it, as the Lazy in RegisterAsLazySingleton does.
		/// </summary>
		public static void RegisterSingleton(Type type, Func<object> lazyCreator)
		{
			lock (resolvers) resolvers[type] = lazyCreator;
		}

		public static void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
		{
			RegisterSingleton(typeof(TInterface), IocConstruct(typeof(TType)));
		}

		public static T IocConstruct<T>() where T : class
		{
			return (T)IocConstruct(typeof(T));
		}

		/// <summary>Constructor injection: the public constructor with the most parameters, each resolved.</summary>
		public static object IocConstruct(Type type)
		{
			var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
			if (ctor == null)
				throw new MvxException("No public constructor found for {0}", type.FullName);
			var args = ctor.GetParameters().Select(p =>
			{
				object value;
				if (TryResolve(p.ParameterType, out value))
					return value;
				if (p.IsOptional)
					return p.DefaultValue;
				throw new MvxException("Failed to resolve parameter {0} of type {1} when creating {2}", p.Name, p.ParameterType.Name, type.FullName);
			}).ToArray();
			try
			{
				return ctor.Invoke(args);
			}
			catch (TargetInvocationException e)
			{
				throw new MvxException(e.InnerException, "Failed to construct {0}", type.FullName);
			}
		}

		public static void Trace(MvxTraceLevel level, string message, params object[] args)
		{
			IMvxTrace trace;
			if (TryResolve(out trace))
				trace.Trace(level, "mvx", message, args);
		}
	}
}

namespace MvvmCross.Platform.IoC
{
	public class ServiceTypeAndImplementationTypePair
	{
		public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
		{
			ServiceTypes = serviceTypes;
			ImplementationType = implementationType;
		}

		public List<Type> ServiceTypes { get; private set; }
		public Type ImplementationType { get; private set; }
	}

	/// <summary>Kept by the app's linker hints; property injection is not used.</summary>
	public class MvxPropertyInjector
	{
	}

	public static class MvxTypeExtensions
	{
		public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
		{
			return assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Any());
		}

		public static IEnumerable<Type> WithAttribute(this IEnumerable<Type> types, Type attributeType)
		{
			return types.Where(t => t.GetCustomAttributes(attributeType, true).Any());
		}

		public static IEnumerable<ServiceTypeAndImplementationTypePair> AsTypes(this IEnumerable<Type> types)
		{
			return types.Select(t => new ServiceTypeAndImplementationTypePair(new List<Type> { t }, t));
		}

		public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
		{
			return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));
		}

		public static void RegisterAsSingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
		{
			foreach (var pair in pairs.ToList())
			{
				var instance = Mvx.IocConstruct(pair.ImplementationType);
				foreach (var service in pair.ServiceTypes)
					Mvx.RegisterSingleton(service, instance);
			}
		}

		public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
		{
			foreach (var pair in pairs.ToList())
			{
				var implementation = pair.ImplementationType;
				var lazy = new Lazy<object>(() => Mvx.IocConstruct(implementation));
				foreach (var service in pair.ServiceTypes)
					Mvx.RegisterSingleton(service, () => lazy.Value);
			}
		}
	}
}

namespace MvvmCross.Platform.Exceptions
{
	public class MvxException : Exception
	{
		public MvxException(string message, params object[] args) : base(args.Length == 0 ? message : string.Format(message, args)) { }

		public MvxException(Exception inner, string message, params object[] args) : base(string.Format(message, args), inner) { }
	}
}

namespace MvvmCross.Platform.Platform
{
	/// <summary>
	/// This stub has only Warning and Error, while MvvmCross's MvxTraceLevel also defines
	/// Diagnostic.
	/// </summary>
	public enum MvxTraceLevel
	{
		Warning,
		Error
	}

	public interface IMvxTrace
	{
		void Trace(MvxTraceLevel level, string tag, Func<string> message);
		void Trace(MvxTraceLevel level, string tag, string message);
		void Trace(MvxTraceLevel level, string tag, string message, params object[] args);
	}
}

namespace MvvmCross.Platform.Core
{
	public interface IMvxMainThreadDispatcher
	{
		bool RequestMainThreadAction(Action action);
	}

	public static class MvxMainThread
	{
		/// <summary>Runs the action through the platform's main thread dispatcher, inline where none is registered.</summary>
		public static void Invoke(Action action)
		{
			IMvxMainThreadDispatcher dispatcher;
			if (Mvx.TryResolve(out dispatcher))
				dispatcher.RequestMainThreadAction(action);
			else
				action();
		}
	}
}

namespace MvvmCross.Platform.Plugins
{
	public interface IMvxPluginLoader
	{
		void EnsureLoaded();
	}

	public interface IMvxPlugin
	{
		void Load();
	}

	public interface IMvxBootstrapAction
	{
		void Run();
	}

	public class MvxPluginBootstrapAction<TLoader> : IMvxBootstrapAction where TLoader : IMvxPluginLoader, new()
	{
		public virtual void Run()
		{
			MvxPluginManager.EnsureLoaded<TLoader>();
		}
	}

	public static class MvxPluginManager
	{
		static readonly HashSet<Type> loaded = new HashSet<Type>();

		/// <summary>The platform whose adaptions are loaded ("Droid"): MvvmCross.Plugins.X.Droid.Plugin.</summary>
		public static string PlatformSuffix;

		public static void EnsureLoaded<TLoader>() where TLoader : IMvxPluginLoader, new()
		{
			lock (loaded)
				if (!loaded.Add(typeof(TLoader)))
					return;
			new TLoader().EnsureLoaded();
		}

		public static void Reset()
		{
			lock (loaded) loaded.Clear();
		}

		public static void LoadPlatformAdaption(Type loaderType)
		{
			if (PlatformSuffix == null)
				return;
			var name = loaderType.Namespace + "." + PlatformSuffix + ".Plugin";
			var plugin = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
			if (plugin != null)
				((IMvxPlugin)Activator.CreateInstance(plugin)).Load();
		}
	}
}

namespace MvvmCross.Platform.UI
{
	public class MvxColor
	{
		public MvxColor(long argb)
		{
			A = (int)((argb >> 24) & 0xFF);
			R = (int)((argb >> 16) & 0xFF);
			G = (int)((argb >> 8) & 0xFF);
			B = (int)(argb & 0xFF);
		}

		public int A { get; private set; }
		public int R { get; private set; }
		public int G { get; private set; }
		public int B { get; private set; }
		public int ARGB => (A << 24) | (R << 16) | (G << 8) | B;
	}

	public enum MvxVisibility
	{
		Visible,
		Hidden,
		Collapsed
	}
}

namespace MvvmCross.Platform.Converters
{
	public interface IMvxValueConverter
	{
		object Convert(object value, Type targetType, object parameter, CultureInfo culture);
		object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
	}

	public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Convert((TFrom)value, targetType, parameter, culture);
		}

		protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return ConvertBack((TTo)value, targetType, parameter, culture);
		}

		protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
