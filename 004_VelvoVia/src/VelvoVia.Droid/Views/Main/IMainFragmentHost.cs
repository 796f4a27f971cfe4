/*
 * Contract for a screen that shows or closes fragments and opens a side menu.
 */
using MvvmCross.Core.ViewModels;

namespace VelvoVia.Droid
{
	public interface IMainFragmentHost
	{
		bool ShowFragment(MvxViewModelRequest request, bool addToBackStack);

		bool CloseFragment(IMvxViewModel closedViewModel);

		void OpenSideMenu();
	}
}
