/*
 * MvvmCross Android setup that supplies the App, the DebugTrace logger and CustomViewPresenter,
 * stores the application context statically and registers two custom TextView bindings. At the end
 * of initialization it scans creatable types for marker attributes, registering lazy singletons by
 * type or by interface, eager singletons, and the fragments that make up the side menu.
 */
using Android.Content;
using VelvoVia.ViewModel;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.IoC;

namespace VelvoVia.Droid
{
    public class Setup
		: MvxAndroidSetup
    {
		/// <summary>
		/// Static so other code, such as MainActivity's Facebook SDK setup, can reach the context;
		/// it is set when Setup is constructed.
		/// </summary>
		public static Context ApplicationContext;

		public Setup(Context applicationContext)
            : base(applicationContext)
        {
			ApplicationContext = applicationContext;
        }

        protected override IMvxApplication CreateApp()
        {
            return new App();
        }

        protected override IMvxTrace CreateDebugTrace()
        {
            return new DebugTrace();
        }

		protected override void InitializeLastChance()
		{
			base.InitializeLastChance();

			// AsTypes registers each class under its own type and AsInterfaces under the
			// interfaces it implements; RegisterAsLazySingleton creates the instance on first
			// resolve, while RegisterAsSingleton creates it during registration.
			CreatableTypes()
				.WithAttribute(typeof(MvvmDroidLazySingleton))
				.AsTypes()
				.RegisterAsLazySingleton();

			CreatableTypes()
				.WithAttribute(typeof(MvvmDroidLazySingletonWithInterface))
				.AsInterfaces()
				.RegisterAsLazySingleton();

			CreatableTypes()
				.WithAttribute(typeof(MvvmDroidPermanentSingleton))
				.AsTypes()
				.RegisterAsSingleton();

			SideMenuDroid.RegisterSideMenu(CreatableTypes()
				.WithAttribute(typeof(FragmentInDroidMenu)));
		}

		protected override IMvxAndroidViewPresenter CreateViewPresenter()
		{
			var presenter = new CustomViewPresenter();
			// The same presenter instance is also resolvable through IPresentationModeController.
			Mvx.RegisterSingleton<IPresentationModeController>(presenter);
			return presenter;
		}

		protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
		{
			base.FillTargetFactories(registry);

			//Individual TextView binding factories
			registry.RegisterFactory(new MvxCustomBindingFactory<Android.Widget.TextView>("DrawableLeft",
				(textView) => new DrawableBackgroundCustomBinding(textView, false)
			));

			registry.RegisterFactory(new MvxCustomBindingFactory<Android.Widget.TextView>("DrawableBackground",
			    (textView) => new DrawableBackgroundCustomBinding(textView, true)
			));
		}
    }
}
