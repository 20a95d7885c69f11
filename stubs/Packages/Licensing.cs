// Stand-in for Syncfusion.Licensing: registration accepts any key, checks nothing and makes none.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey) { }
    }
}
