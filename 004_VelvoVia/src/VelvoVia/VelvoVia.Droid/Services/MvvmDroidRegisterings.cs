/*
 * Declares three memberless, class-only marker attributes, carried by ErrorDisplayer
 * (MvvmDroidPermanentSingleton) and FacebookService (MvvmDroidLazySingletonWithInterface).
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.OS;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform;

namespace VelvoVia.Droid
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MvvmDroidLazySingleton : Attribute {}

    [AttributeUsage(AttributeTargets.Class)]
    public class MvvmDroidLazySingletonWithInterface : Attribute {}

    [AttributeUsage(AttributeTargets.Class)]
    public class MvvmDroidPermanentSingleton : Attribute {}
}
