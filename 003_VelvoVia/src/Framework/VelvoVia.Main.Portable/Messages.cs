using MvvmCross.Plugins.Messenger;
using System;

using System.Linq;


namespace VelvoVia
{
    /// <summary>
    /// Carries no payload; subscribers read the new country from their own state.
    /// </summary>
    public class CountryChangedMessage
        : MvxMessage
    {
        public CountryChangedMessage(object sender)
            : base(sender)
        {
        }
    }

    public class RefreshMvxMessage
        : MvxMessage
    {
		/// <summary>
		/// Subscribers test this with HasFlag, so one value may combine several ticks.
		/// </summary>
		public RefreshTick RefreshId { get; private set; }

		public RefreshMvxMessage(object sender, RefreshTick id)
			: base(sender)
		{ 
			RefreshId = id;
		}
    }

    /// <summary>
    /// The return value from another view
    /// </summary>
    public class ScreenResultMessage
        : MvxMessage
    {
        /// <summary>
        /// Get the ID of the navigation message that we are responding to.
        /// </summary>
        public Guid MessageRequestId { get; private set; }

        /// <summary>
        /// Get the view parameters that this message was sent with
        /// </summary>
        public ViewNavigationParams Result { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenResultMessage"/> class.
        /// </summary>
        /// <param name="sender">The object sending this message.</param>
        /// <param name="result">The result data that the child view has provided.</param>
        /// <param name="requestId">The ID of the original navigation event that initiated this request.</param>
        public ScreenResultMessage(object sender,Guid requestId, ViewNavigationParams result)
            : base(sender)
        {
            Result = result;
            // Lets the view that navigated match this result to its own request.
            MessageRequestId = requestId;
        }
    }

    public class ErrorAppMessage
        : MvxMessage
    {
        public ErrorAppMessage(object sender)
            : base(sender)
        {
            // Defaults to a toast with a localized OK button; senders override these after
            // construction.
            Action = AppErrorAction.Toast;
            ButtonText = Vernacular.Catalog.GetString ("OK");
        }
        public string MessageText { get; set; }
        public string MessageTitle { get; set; }
        public string ButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public AppErrorAction Action { get; set; }

        /// <summary>
        /// OnClick Action
        /// </summary>
        public Action OnOkClickedAction { get; set; }
        /// <summary>
        /// OnClick Action
        /// </summary>
        public Action OnCancelClickedAction { get; set; }
    }

	/// <summary>
	/// Carries no payload; subscribers reread routes themselves.
	/// </summary>
	public class RoutesChangedMessage
		: MvxMessage
	{
		public RoutesChangedMessage(object sender)
			: base(sender)
		{
		}
	}
}
