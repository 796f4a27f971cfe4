/*
 * Shows one traffic incident and lets the user vote on it once. Init looks the incident up by the
 * id in the navigation parameters and fills the texts, icon and colour from its type, or closes
 * the screen if no incident has that id. Both vote commands go through Vote, which sends +1 or -1.
 */
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.UI;
using Vernacular;

namespace VelvoVia.ViewModel
{
	public class IncidentDetailsViewModel : BaseViewModel
	{
		private readonly IncidentManager incidentManager;

		public IncidentDetailsViewModel(IncidentManager incman)
		{
			incidentManager = incman;

			HeaderIcon = CommonStyleGuide.HeaderIconBack;

			VoteUpCommand = new MvxCommand(() => Vote(1));
			VoteDownCommand = new MvxCommand(() => Vote(-1));
		}

		public void Init(ViewNavigationParams param)
		{
			Incident = incidentManager.FindById(param.IncidentId);
			if (Incident == null)
			{
				this.Close(this);
				return;
			}

			// The incident's type must be a key of each lookup table, else the indexer throws
			// KeyNotFoundException.
			HeaderText = TrafficIncidentHelper.TypeDescriptionDictionary[Incident.Type].ToUpper();
			TypeText = TrafficIncidentHelper.TypeDescriptionDictionary[Incident.Type];
			Icon = $"{TrafficIncidentHelper.TypeIconDictionary[Incident.Type]}_medium";
			Color = TrafficIncidentHelper.TypeColorDictionary[Incident.Type];
			// Official incidents show when they stop being valid, reported ones when they were
			// reported, both in the culture's general short date and time pattern ("g").
			TimeText = Incident.IsOfficial
				? Catalog.Format("Until {0:g}", Incident.ValidTo)
				: string.Format("{0:g}", Incident.ReportedTime);
			DescriptionText = Incident.Description;
			CanVote = !Incident.UserHasVoted;
		}

		async void Vote(int vote)
		{
			if (!CanVote)
				return;

			IsLoading = true;
			var updated = await incidentManager.VoteIncident(Incident, vote);
			IsLoading = false;

			// A null result keeps CanVote true, so the user can vote again; otherwise voting is
			// disabled.
			if (updated != null)
			{
				Incident = updated;
				CanVote = false;
			}
		}

		public TrafficIncident Incident { get; private set; }
		public string TypeText { get; private set; }
		public string Icon { get; private set; }
		public MvxColor Color { get; private set; }
		public string TimeText { get; private set; }
		public string DescriptionText { get; private set; }

		private bool canVote;
		public bool CanVote
		{
			get { return canVote; }
			private set { Set(ref canVote, value, () => CanVote); }
		}

		public string VoteUpText => Catalog.GetString("Vote up");
		public string VoteDownText => Catalog.GetString("Vote down");

		public ICommand VoteUpCommand { get; private set; }
		public ICommand VoteDownCommand { get; private set; }
	}
}
