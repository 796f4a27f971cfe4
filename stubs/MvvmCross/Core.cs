// Stand-in for MvvmCross 4 (MvvmCross.Core): view models and their navigation, commands, bundles,
// the view model loader, the application, its start and the setup sequence. Only what VelvoVia calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Core.ViewModels
{
	public interface IMvxViewModel : INotifyPropertyChanged
	{
		void Start();
	}

	public interface IMvxBundle
	{
		IDictionary<string, string> Data { get; }
	}

	public static class MvxPropertyNameExtensionMethods
	{
		public static string GetPropertyNameFromExpression<T>(this object target, Expression<Func<T>> expression)
		{
			// Only a body that is itself a member access works here; a boxed value-type property
			// (a Convert node) throws InvalidCastException. MvvmCross unwraps such a conversion
			// before reading the member name.
			return ((MemberExpression)expression.Body).Member.Name;
		}
	}

	public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>As in MvvmCross, changes are raised on the UI thread.</summary>
		public bool ShouldAlwaysRaiseInpcOnUserInterfaceThread { get; set; } = true;

		protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
		{
			RaisePropertyChanged(this.GetPropertyNameFromExpression(property));
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			var args = new PropertyChangedEventArgs(propertyName);
			if (ShouldAlwaysRaiseInpcOnUserInterfaceThread)
				MvxMainThread.Invoke(() => PropertyChanged?.Invoke(this, args));
			else
				PropertyChanged?.Invoke(this, args);
		}
	}

	public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
	{
		protected bool ShowViewModel<TViewModel>(object parameterValues = null) where TViewModel : IMvxViewModel
		{
			return ShowViewModel(typeof(TViewModel), parameterValues);
		}

		protected bool ShowViewModel(Type viewModelType, object parameterValues = null)
		{
			return Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest(viewModelType, parameterValues));
		}

		protected bool Close(IMvxViewModel viewModel)
		{
			return Mvx.Resolve<IMvxViewDispatcher>().Close(viewModel);
		}
	}

	public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
	{
		public virtual void Start()
		{
		}
	}

	public class MvxCommand : ICommand
	{
		readonly Action execute;
		readonly Func<bool> canExecute;

		public MvxCommand(Action execute, Func<bool> canExecute = null)
		{
			this.execute = execute;
			this.canExecute = canExecute;
		}

#pragma warning disable CS0067 // never raised: the app doesn't change what a command can do
		public event EventHandler CanExecuteChanged;
#pragma warning restore CS0067

		public bool CanExecute(object parameter) => canExecute == null || canExecute();

		public void Execute(object parameter)
		{
			if (CanExecute(parameter))
				execute();
		}
	}

	public class MvxCommand<T> : ICommand
	{
		readonly Action<T> execute;
		readonly Func<T, bool> canExecute;

		public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
		{
			this.execute = execute;
			this.canExecute = canExecute;
		}

#pragma warning disable CS0067 // never raised: the app doesn't change what a command can do
		public event EventHandler CanExecuteChanged;
#pragma warning restore CS0067

		public bool CanExecute(object parameter) => canExecute == null || canExecute(MvxParameters.ToType<T>(parameter));

		public void Execute(object parameter)
		{
			if (CanExecute(parameter))
				execute(MvxParameters.ToType<T>(parameter));
		}
	}

	/// <summary>Turns a navigation or command parameter into the type that receives it.</summary>
	public static class MvxParameters
	{
		public static T ToType<T>(object value) => (T)ToType(value, typeof(T));

		public static object ToType(object value, Type type)
		{
			if (value == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value))
				return value;
			var target = Nullable.GetUnderlyingType(type) ?? type;
			if (target.IsEnum)
				return Enum.Parse(target, value.ToString());
			if (target == typeof(Guid))
				return Guid.Parse(value.ToString());
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
				return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
			// an object built from the named values of a dictionary or of another object
			var result = Activator.CreateInstance(type);
			var values = value is IDictionary dict
				? dict.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => dict[k])
				: value.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(value));
			foreach (var property in type.GetProperties().Where(p => p.CanWrite && values.ContainsKey(p.Name)))
				property.SetValue(result, ToType(values[property.Name], property.PropertyType));
			return result;
		}
	}

	public class MvxViewModelRequest
	{
		/// <summary>
		/// The parameter object is kept as given and later converted by MvxParameters. MvvmCross
		/// instead flattens it into a dictionary of strings, so only simple property values reach
		/// Init there.
		/// </summary>
		public MvxViewModelRequest(Type viewModelType, object parameterValues)
		{
			ViewModelType = viewModelType;
			ParameterValues = parameterValues;
		}

		public Type ViewModelType { get; set; }

		/// <summary>The object handed to ShowViewModel; it reaches the view model's Init(param).</summary>
		public object ParameterValues { get; set; }
	}

	public interface IMvxViewModelLoader
	{
		IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
	}

	public class MvxDefaultViewModelLoader : IMvxViewModelLoader
	{
		/// <summary>
		/// savedState is ignored in this stub, and Init methods with more than one parameter are
		/// skipped. MvvmCross fills each parameter of such an Init by name and calls ReloadState
		/// with the saved state before Start.
		/// </summary>
		public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
		{
			var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
			foreach (var init in request.ViewModelType.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "Init" && m.GetParameters().Length <= 1))
			{
				var parameters = init.GetParameters();
				init.Invoke(viewModel, parameters.Length == 0 ? null : new[] { MvxParameters.ToType(request.ParameterValues, parameters[0].ParameterType) });
			}
			viewModel.Start();
			return viewModel;
		}
	}

	public interface IMvxAppStart
	{
		void Start(object hint = null);
	}

	public interface IMvxApplication
	{
		void Initialize();
	}

	public abstract class MvxApplication : IMvxApplication
	{
		public virtual void Initialize()
		{
		}

		protected IEnumerable<Type> CreatableTypes()
		{
			return GetType().Assembly.CreatableTypes();
		}

		protected void RegisterAppStart(IMvxAppStart appStart)
		{
			Mvx.RegisterSingleton(appStart);
		}
	}
}

namespace MvvmCross.Core.Views
{
	using MvvmCross.Core.ViewModels;

	public interface IMvxViewPresenter
	{
		void Show(MvxViewModelRequest request);
		void Close(IMvxViewModel viewModel);
	}

	public interface IMvxViewDispatcher
	{
		bool ShowViewModel(MvxViewModelRequest request);
		bool Close(IMvxViewModel viewModel);
	}

	/// <summary>Hands navigation to the presenter on the UI thread.</summary>
	public class MvxViewDispatcher : IMvxViewDispatcher
	{
		readonly IMvxViewPresenter presenter;

		public MvxViewDispatcher(IMvxViewPresenter presenter)
		{
			this.presenter = presenter;
		}

		public bool ShowViewModel(MvxViewModelRequest request)
		{
			MvxMainThread.Invoke(() => presenter.Show(request));
			return true;
		}

		public bool Close(IMvxViewModel viewModel)
		{
			MvxMainThread.Invoke(() => presenter.Close(viewModel));
			return true;
		}
	}
}

namespace MvvmCross.Core.Platform
{
	using MvvmCross.Core.ViewModels;

	/// <summary>MvvmCross's start sequence: IoC, trace, platform services, plugins, the app, the loader, the views.</summary>
	public abstract class MvxSetup
	{
		public virtual void Initialize()
		{
			Mvx.ClearAll();
			MvxPluginManager.Reset();
			var trace = CreateDebugTrace();
			if (trace != null)
				Mvx.RegisterSingleton(trace);
			InitializePlatformServices();
			foreach (var bootstrap in CreatableTypes().Where(t => typeof(IMvxBootstrapAction).IsAssignableFrom(t)))
				((IMvxBootstrapAction)Activator.CreateInstance(bootstrap)).Run();
			var app = CreateApp();
			Mvx.RegisterSingleton(app);
			app.Initialize();
			Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxDefaultViewModelLoader());
			Mvx.RegisterSingleton(CreateViewDispatcher());
			InitializeLastChance();
		}

		protected abstract IMvxApplication CreateApp();

		protected abstract IMvxViewDispatcher CreateViewDispatcher();

		protected virtual IMvxTrace CreateDebugTrace()
		{
			return null;
		}

		protected virtual void InitializePlatformServices()
		{
		}

		protected virtual void InitializeLastChance()
		{
		}

		protected IEnumerable<Type> CreatableTypes()
		{
			return GetType().Assembly.CreatableTypes();
		}
	}
}
