// Stand-in for MvvmCross 4's plugins: Messenger, Color, Visibility and Email (their portable halves;
// the Droid halves are loaded as MvvmCross.Plugins.X.Droid.Plugin). Only what VelvoVia calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform.UI;

namespace MvvmCross.Plugins.Messenger
{
	public abstract class MvxMessage
	{
		protected MvxMessage(object sender)
		{
			if (sender == null)
				throw new ArgumentNullException(nameof(sender));
			Sender = sender;
		}

		public object Sender { get; private set; }
	}

	/// <summary>Keeps a weak subscription alive; disposing it unsubscribes.</summary>
	public sealed class MvxSubscriptionToken : IDisposable
	{
		readonly Action disposeMe;
		readonly object keepAlive;

		public MvxSubscriptionToken(Guid id, Action disposeMe, object keepAlive)
		{
			Id = id;
			this.disposeMe = disposeMe;
			this.keepAlive = keepAlive;
		}

		public Guid Id { get; private set; }

		public void Dispose() => disposeMe();
	}

	public interface IMvxMessenger
	{
		MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
		MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
		void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;
		void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
	}

	public class MvxMessengerHub : IMvxMessenger
	{
		class Subscription
		{
			public Type MessageType;
			public bool OnMainThread;
			public Func<Action<object>> Deliver;
		}

		readonly Dictionary<Guid, Subscription> subscriptions = new Dictionary<Guid, Subscription>();

		public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
		{
			return Add(deliveryAction, false);
		}

		public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
		{
			return Add(deliveryAction, true);
		}

		/// <summary>As in MvvmCross, a subscription lives as long as its token.</summary>
		MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, bool onMainThread)
		{
			var id = Guid.NewGuid();
			var weak = new WeakReference<Action<TMessage>>(deliveryAction);
			Func<Action<object>> deliver = () =>
			{
				Action<TMessage> action;
				return weak.TryGetTarget(out action) ? m => action((TMessage)m) : (Action<object>)null;
			};
			lock (subscriptions)
				subscriptions[id] = new Subscription { MessageType = typeof(TMessage), OnMainThread = onMainThread, Deliver = deliver };
			return new MvxSubscriptionToken(id, () => Remove(id), deliveryAction);
		}

		void Remove(Guid id)
		{
			lock (subscriptions) subscriptions.Remove(id);
		}

		public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage
		{
			if (token != null)
				Remove(token.Id);
		}

		public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
		{
			List<KeyValuePair<Guid, Subscription>> matching;
			lock (subscriptions)
				matching = subscriptions.Where(s => s.Value.MessageType.IsInstanceOfType(message)).ToList();
			foreach (var subscription in matching)
			{
				var action = subscription.Value.Deliver();
				if (action == null)
					Remove(subscription.Key);
				else if (subscription.Value.OnMainThread)
					MvxMainThread.Invoke(() => action(message));
				else
					action(message);
			}
		}
	}

	public class PluginLoader : IMvxPluginLoader
	{
		public void EnsureLoaded()
		{
			Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
		}
	}
}

namespace MvvmCross.Plugins.Color
{
	/// <summary>Turns an MvxColor into the platform's colour.</summary>
	public interface IMvxNativeColor
	{
		object ToNative(MvxColor color);
	}

	public abstract class MvxColorValueConverter<T> : MvxValueConverter<T, object>
	{
		protected override object Convert(T value, Type targetType, object parameter, CultureInfo culture)
		{
			var color = Convert(value, parameter, culture);
			IMvxNativeColor native;
			return Mvx.TryResolve(out native) ? native.ToNative(color) : color;
		}

		protected abstract MvxColor Convert(T value, object parameter, CultureInfo culture);
	}

	public class PluginLoader : IMvxPluginLoader
	{
		public void EnsureLoaded()
		{
			MvxPluginManager.LoadPlatformAdaption(GetType());
		}
	}
}

namespace MvvmCross.Plugins.Visibility
{
	/// <summary>Turns an MvxVisibility into the platform's visibility.</summary>
	public interface IMvxNativeVisibility
	{
		object ToNative(MvxVisibility visibility);
	}

	public abstract class MvxBaseVisibilityValueConverter<T> : MvxValueConverter<T, object>
	{
		protected override object Convert(T value, Type targetType, object parameter, CultureInfo culture)
		{
			var visibility = Convert(value, parameter, culture);
			IMvxNativeVisibility native;
			return Mvx.TryResolve(out native) ? native.ToNative(visibility) : visibility;
		}

		protected abstract MvxVisibility Convert(T value, object parameter, CultureInfo culture);
	}

	/// <summary>"Visibility": true is visible, false collapsed.</summary>
	public class MvxVisibilityValueConverter : MvxBaseVisibilityValueConverter<bool>
	{
		/// <summary>
		/// This stub takes only a bool, so a null or non-bool bound value fails the cast in
		/// MvxValueConverter.Convert and throws. MvvmCross's visibility converter turns any value
		/// into a boolean first and shows null as collapsed.
		/// </summary>
		protected override MvxVisibility Convert(bool value, object parameter, CultureInfo culture) => value ? MvxVisibility.Visible : MvxVisibility.Collapsed;
	}

	/// <summary>"InvertedVisibility": false is visible, true collapsed.</summary>
	public class MvxInvertedVisibilityValueConverter : MvxBaseVisibilityValueConverter<bool>
	{
		protected override MvxVisibility Convert(bool value, object parameter, CultureInfo culture) => value ? MvxVisibility.Collapsed : MvxVisibility.Visible;
	}

	public class PluginLoader : IMvxPluginLoader
	{
		public void EnsureLoaded()
		{
			MvxPluginManager.LoadPlatformAdaption(GetType());
		}
	}
}

namespace MvvmCross.Plugins.Email
{
	public interface IMvxComposeEmailTask
	{
		void ComposeEmail(string to, string cc = null, string subject = null, string body = null, bool isHtml = false);
	}

	public class PluginLoader : IMvxPluginLoader
	{
		public void EnsureLoaded()
		{
			MvxPluginManager.LoadPlatformAdaption(GetType());
		}
	}
}
