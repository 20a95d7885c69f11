// Stand-in for Plugin.InAppBilling: the app only imports its namespace; no billing runs here.
namespace Plugin.InAppBilling
{
    /// <summary>Placeholder so the namespace exists; nothing in the app calls billing.</summary>
    internal static class InAppBillingPlaceholder { }
}
