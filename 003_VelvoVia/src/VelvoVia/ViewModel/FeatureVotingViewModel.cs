/*
 * Asks the user whether they want a route-recording feature and sends a yes or no vote through the
 * SettingsManager. Each vote command shows a loading state while the vote is awaited, then closes
 * the screen. The voting controls are hidden when the settings say the user has already voted.
 */
using System;
using System.Text;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using Vernacular;

namespace VelvoVia.ViewModel
{
    public class FeatureVotingViewModel : BaseViewModel
    {
        public FeatureVotingViewModel(SettingsManager settingsMan)
        {
            VoteYesCommand = new MvxCommand( async () => 
            {
                IsLoading = true;
                try
                {
					await settingsMan.VoteForFeature(true);
                }
                finally
                {
                    IsLoading = false;
                }
                // Close comes after the finally block, so a vote that throws still clears
                // IsLoading but leaves the screen open.
                this.Close(this);
            });

            VoteNoCommand = new MvxCommand(async () =>
			{
				IsLoading = true;
				try
				{
					await settingsMan.VoteForFeature(false);
				}
				finally
				{
					IsLoading = false;
				}
				this.Close(this);
			});

            CloseCommand = new MvxCommand(() => { this.Close(this); });

            // Replaces the field's default of true with the value derived from stored settings.
            VoteVisible = !settingsMan.Settings.VotedForFeature;

			// The two paragraphs are joined into a single lookup key, so a translation is found
			// only for the exact combined text.
			VoteText = Catalog.GetString("Would you like to be able to record your popular routes within the city, and get notified when new incidents happen around your routes?" + "\n\n" +
				"If enough users vote \"YES\", we will implement this cool feature!");

        }


		private bool voteVisible = true;
		public bool VoteVisible
		{
			get
			{
				return voteVisible;
			}
			set
			{
				Set(ref voteVisible, value, () => VoteVisible);
			}
		}

		private string voteText;
		public string VoteText
		{
			get
			{
				return voteText;
			}
			set
			{
				Set(ref voteText, value, () => VoteText);
            }
		}

        public ICommand VoteYesCommand
        {
            get;
            private set;
        }

		public ICommand VoteNoCommand
		{
			get;
			private set;
		}

		public ICommand CloseCommand
		{
			get;
			private set;
		}

    }
}
