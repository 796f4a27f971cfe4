/*
 * Base for the app's view models. It gives each one a default header whose icon is set and whose
 * command closes the view model. It adds a change-checked property setter, and a navigation helper
 * that reports a result back through a callback. The callback form of ShowViewModel stamps the
 * navigation parameters with a fresh Guid and subscribes to ScreenResultMessage. Only the message
 * carrying that Guid is handled, after which the subscription is removed. Tokens are kept in a
 * list so that pending subscriptions stay referenced while the target screen is open.
 */
using System;
using System.Windows.Input;

using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using PCLStorage;

namespace VelvoVia.ViewModel
{
	public class BaseViewModel : MvxViewModel
	{
		/// <summary>
		/// Tokens of result subscriptions still waiting for their message; each entry is removed
		/// when its matching result arrives.
		/// </summary>
		private readonly System.Collections.Generic.List<MvxSubscriptionToken> subViewTokens = new System.Collections.Generic.List<MvxSubscriptionToken>();

		public BaseViewModel()
		{
			this.HeaderIcon = "pager_white_left";
			this.HeaderCommand = new MvxCommand (() => this.Close (this));
		}

		public bool ShowViewModel<VModelType>(ViewNavigationParams viewParams, Action<ViewNavigationParams> successAction) where VModelType : IMvxViewModel
		{
			// A fresh id per call lets several pending navigations share one message type without
			// receiving each other's results.
			Guid msgId = Guid.NewGuid ();
			IMvxMessenger messenger;
			Mvx.TryResolve<IMvxMessenger> (out messenger);
			// Declared before the lambda so the handler can unsubscribe with its own token once it
			// has fired.
			MvxSubscriptionToken subViewToken = null;
			subViewToken = messenger.Subscribe<ScreenResultMessage> (msg =>
			{
				if(msg.MessageRequestId == msgId)
				{
					// A matching message with a null Result still ends the wait and removes the
					// subscription, but successAction is not called.
					if(msg.Result != null)
					{
						successAction(msg.Result);
					}
					
					messenger.Unsubscribe<ScreenResultMessage> (subViewToken);
					subViewTokens.Remove (subViewToken);
				}
			});
			subViewTokens.Add (subViewToken);

			// The target screen gets this id in its params and must send it back as
			// MessageRequestId for the callback to run.
			viewParams.SuccessMessageId = msgId;

			return base.ShowViewModel<VModelType> (viewParams);
		}

		public bool ShowViewModel<VModelType>(Action<ViewNavigationParams> successAction) where VModelType : IMvxViewModel
		{
			return ShowViewModel<VModelType> (new ViewNavigationParams(), successAction);
		}

		private bool isLoading;
		public bool IsLoading
		{
			get
			{ return isLoading; }
			set
			{ Set (ref isLoading, value, () => IsLoading); }
		}

		protected void Set<T>(ref T backingStore, T value, System.Linq.Expressions.Expression<Func<T>> property)
		{
			// object.Equals copes with null on either side; assigning an equal value raises no
			// PropertyChanged.
			if (object.Equals(backingStore, value))
				return;

			backingStore = value;
			RaisePropertyChanged<T>(property);
		}

		public ICommand HeaderCommand { get; protected set; }
		public string HeaderText{ get; protected set; }
		public string HeaderIcon { get; protected set; }
	}
}
