/*
 * Base for screens that return a result. ReadResultRequest stores the id from the incoming
 * navigation parameters. CloseWithResult later publishes a ScreenResultMessage tagged with that id
 * before closing, so it must be called after ReadResultRequest.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;

namespace VelvoVia.ViewModel
{
    public class ResultCapableViewModel : BaseViewModel
    {
		private Guid subViewId; 

		public ResultCapableViewModel()
        {

		}


        protected void ReadResultRequest(ViewNavigationParams myInitParams)
        {
			this.subViewId = myInitParams.SuccessMessageId;
        }

		protected void CloseWithResult(ViewNavigationParams resultValues)
        {
            IMvxMessenger messenger;
            Mvx.TryResolve(out messenger);
			messenger.Publish(new ScreenResultMessage(this, this.subViewId, resultValues));
            this.Close(this);
        }
    }
}
