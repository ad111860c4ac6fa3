// Stand-in for the Fasoo DRM SDK's usage kinds (ContentUsage): the three its callers ask for.
namespace Allavik.ELibrary.DigitalRights.Fasoo
{
    public enum ContentUsage
    {
        Play,
        Print,
        Download,
    }
}
