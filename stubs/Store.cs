// Stand-in for the app store's billing, used by the donate dialog: no store is contacted and a
// purchase answers unpaid, unless a test's own code has set TestApprove, which then decides.
public static class Store
{
    public static System.Func<string, bool> TestApprove;

    public static void Purchase(string productId, System.Action<bool> result)
    {
        bool paid = TestApprove != null && TestApprove(productId);
        UnityEngine.Debug.Log("Store: " + productId + (paid ? " paid" : " unpaid"));
        result?.Invoke(paid);
    }
}
