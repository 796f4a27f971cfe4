using System.Threading.Tasks;

namespace VelvoVia.Core
{
    /// <summary>
    /// In-app purchases of the shop.
    /// </summary>
    public interface IPurchasingService
    {
        /// <summary>
        /// ShopViewModel reads this only once, in its constructor, to set the initial visibility of
        /// the purchase button.
        /// </summary>
        bool NoAdsPurchased { get; }

        /// <returns>Whether "Remove all ads" is bought.</returns>
        Task<bool> PurchaseNoAds();

        /// <returns>Whether an earlier purchase of "Remove all ads" was found.</returns>
        Task<bool> RestorePurchases();
    }
}
