/*
 * Shows a single camera. Init receives the navigation params and looks up the incident by
 * IncidentId. It then sets the header to the incident's description, with a back icon whose
 * command closes the view, and copies its disclaimer. The title is always empty and hidden.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace VelvoVia.ViewModel
{
	public class CameraViewViewModel : BaseViewModel
	{
		IncidentManager incidentManager;

		public CameraViewViewModel(IncidentManager incman)
		{
			incidentManager = incman;
		}

		public void Init(ViewNavigationParams param)
		{
			// Init expects the id to resolve to an incident, since its Description and Disclaimer
			// are read right after.
			CurrentCamera = incidentManager.FindById(param.IncidentId);
			RaisePropertyChanged (() => CurrentCamera);

			HeaderText = string.Format("{0}", CurrentCamera.Description);
			HeaderIcon = CommonStyleGuide.HeaderIconBack;
			HeaderCommand = new MvxCommand (() => this.Close (this));

			CameraDisclaimerText = CurrentCamera.Disclaimer;
			RaisePropertyChanged (() => CameraDisclaimerText);
		}

		public TrafficIncident CurrentCamera { get; private set; }

		public string CameraDisclaimerText { get; set; }

		public string CameraTitleText
		{
			get{ return "";}
		}

		public bool CameraTitleVisible
		{
			get{ return false; }
		}
	}
}
