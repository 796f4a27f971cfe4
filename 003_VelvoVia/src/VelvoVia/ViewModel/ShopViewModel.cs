/*
 * Backs the shop screen, which offers a one-off purchase that removes ads and a way to restore
 * earlier purchases through IPurchasingService. Whether the purchase option is visible starts from
 * NoAdsPurchased and is updated from each purchase or restore result. The header button opens the
 * side menu.
 */
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using Vernacular;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using VelvoVia.Core;

namespace VelvoVia.ViewModel
{
    public class ShopViewModel : BaseViewModel
    {
		public ShopViewModel(LocalUserManager userManager, IPurchasingService purchasing)
        {
            // A true result from either call hides the purchase option, and false keeps it shown.
            PurchaseNoAdsCommand = new MvxCommand(async () => PurchaseNoAdsVisible = !await purchasing.PurchaseNoAds());
            RestoreCommand = new MvxCommand(async () => PurchaseNoAdsVisible = !await purchasing.RestorePurchases());
            // Assigns the field directly, so no change notification is raised during construction.
            purchaseNoAdsVisible = !purchasing.NoAdsPurchased;
			HeaderText = Catalog.GetString("Shop");
			HeaderIcon = CommonStyleGuide.HeaderIconHamburger;
			HeaderCommand = new MvxCommand(() => ShowViewModel<SideMenu>());
        }

		private bool purchaseNoAdsVisible = true;
		public bool PurchaseNoAdsVisible
		{
			get
			{
				return purchaseNoAdsVisible;
			}
			set
			{
				Set(ref purchaseNoAdsVisible, value, () => PurchaseNoAdsVisible);
			}
		}

		public string PurchaseButtonText
		{
			get
			{
                // The price is part of the localized string, and ToUpper applies the current
                // culture's casing rules.
                return Catalog.GetString("Remove all ads - $1.99").ToUpper();
			}

		}

		public string RestoreButtonText
		{
			get
			{
                return Catalog.GetString("Restore previous purchases").ToUpper();
			}
		}

		public string NoAdsText
		{
			get
			{
                return Catalog.GetString("Thank you for supporting us, you rock! No more ads will be shown to you.");
			}
		}

        public ICommand PurchaseNoAdsCommand
        {
            get;
            private set;
        }

        public ICommand RestoreCommand
        {
            get;
            private set;
        }
    }
}
