using Game.Core;
using Game.Main.Event;
using Store;

namespace Game.Manager
{
    /// <summary>
    /// In-app purchase wrapper over the app store. Every answer is fired as the global
    /// "game.purchasing_result" with the store's bool; only a true answer unlocks anything.
    /// </summary>
    public class PurchasingManager : Singleton<PurchasingManager>
    {
        public const string UNLOCK_PUZZLE_ID = "com.example.forest.puzzlefree.unlockpuzzle";

        /// <summary>
        /// Store price text of the unlock product.
        /// </summary>
        public string unlockPuzzlePrice;

        public PurchasingManager()
        {
            unlockPuzzlePrice = AppStore.GetPrice(UNLOCK_PUZZLE_ID);
        }

        public void InitiatePurchase(string productId)
        {
            AppStore.Purchase(productId, OnResult);
        }

        public void RestorePurchases()
        {
            AppStore.Restore(OnResult);
        }

        private void OnResult(bool paid)
        {
            GlobalEventSystem.Fire(new BaseEvent(GameEvent.PURCHASING_RESULT, paid));
        }
    }
}
