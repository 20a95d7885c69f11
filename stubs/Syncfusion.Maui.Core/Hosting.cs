// Stand-in for Syncfusion.Maui.Core.Hosting: the builder extension; these views need no handler set-up.
namespace Syncfusion.Maui.Core.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder) => builder;
}
