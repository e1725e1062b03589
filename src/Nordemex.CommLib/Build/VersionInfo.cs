using System;

namespace Nordemex.Build {
    /// <summary>
    /// Сборка пишет версию
    /// </summary>
    internal static class VersionInfo {
        /// <summary>
        /// Used as the assembly version string.
        /// </summary>
        public const String Version = "4.52.6377.0404";
    }
}
