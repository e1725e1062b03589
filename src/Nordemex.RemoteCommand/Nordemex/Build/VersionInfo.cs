using System;

namespace Nordemex.Build
{
    /// <summary>
    /// Build version
    /// </summary>
    internal static class VersionInfo
    {
        /// <summary>
        /// Build version constant for the assembly.
        /// </summary>
        public const string Version = "4.52.6377.0404";
    }
}
