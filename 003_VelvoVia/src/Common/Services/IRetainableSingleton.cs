/*
 * Contract for singletons that save and reload state through MvvmCross bundles.
 */
using MvvmCross.Core.ViewModels;

namespace Common
{
	public interface IRetainableSingleton
	{
		void SaveState(IMvxBundle data);
		void ReloadState(IMvxBundle data);
		bool IsInitialized { get; }
	}
}
