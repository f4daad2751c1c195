using UnityEngine;

namespace BasicScript
{
    /// <summary>
    /// Build settings: the target platform, the log switch and where the asset bundles sit.
    /// </summary>
    public static class ClientConfig
    {
        /// <summary>
        /// The platform this build targets. The start sets it before Client runs.
        /// </summary>
        public static PlatformType PLATFORM = PlatformType.WINDOWS;

        /// <summary>
        /// Master switch for every Trace output.
        /// </summary>
        public static bool showLog = true;

        /// <summary>
        /// Full file path of a bundle; the bundle name stays the suffix, so it also serves as a cache key.
        /// </summary>
        public static string GetPath(string name)
        {
            return Application.streamingAssetsPath + "/" + name;
        }
    }
}
