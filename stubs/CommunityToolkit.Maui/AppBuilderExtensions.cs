// Stand-in for CommunityToolkit.Maui.AppBuilderExtensions (UseMauiCommunityToolkit).
namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    /// <summary>The stand-in views need no handler registration, so the builder is returned as is.</summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
