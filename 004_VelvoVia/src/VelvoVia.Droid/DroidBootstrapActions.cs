/*
 * Declares empty bootstrap classes, one per MvvmCross plugin (color, messenger, email and
 * visibility). Each inherits MvxPluginBootstrapAction with that plugin's PluginLoader as its type
 * argument, so the base class does the loading work.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Color;
using MvvmCross.Plugins.Email;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Plugins.Visibility;

namespace VelvoVia.Droid.Bootstrap
{
    public class ColorPluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.Color.PluginLoader>
    {
    }

    public class MessengerPluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.Messenger.PluginLoader>
    {
    }

    public class EmailPluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.Email.PluginLoader>
    {
    }

    public class VisibilityPluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.Visibility.PluginLoader>
    {
    }
}
