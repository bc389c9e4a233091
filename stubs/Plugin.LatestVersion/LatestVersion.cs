// Stand-in for Plugin.LatestVersion: the app imports its namespaces and uses no member,
// so each namespace holds one empty type.
namespace Plugin.LatestVersion
{
    /// <summary>
    /// Empty here, unlike the plugin's CrossLatestVersion, which has Current.
    /// </summary>
    public static class CrossLatestVersion
    {
    }
}

namespace Plugin.LatestVersion.Abstractions
{
    public interface ILatestVersion
    {
    }
}
