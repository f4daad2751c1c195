// Stand-in for the platform app store behind PurchasingManager: written for this project; answers not paid unless a test says otherwise.
namespace Store
{
    /// <summary>The app store: one price, and purchase/restore answered at once.</summary>
    public static class AppStore
    {
        static bool paid;

        /// <summary>The localized price of any product.</summary>
        public static string GetPrice(string productId) { return "$2.99"; }

        /// <summary>Answers at once: not paid, unless a test called AnswerPaidForTest(true).</summary>
        public static void Purchase(string productId, System.Action<bool> onResult) { onResult(paid); }

        /// <summary>Answers at once, as Purchase.</summary>
        public static void Restore(System.Action<bool> onResult) { onResult(paid); }

        /// <summary>Tests only: makes later purchases and restores answer paid (true) or not (false).</summary>
        public static void AnswerPaidForTest(bool paid) { AppStore.paid = paid; }
    }
}
