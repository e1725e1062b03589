namespace Nordemex.Build
{
    internal static class AssemblyInfo
    {
        /// <summary>
        /// Assembly attribute constants shared across the build.
        /// </summary>
        public const string Company = "Example Software Company";
        public const string Product = "DreamReport® Reporting System";
        public const string Copyright = "Copyright © Example Software Company. All rights reserved.";
    }

    internal static class VersionInfo
    {
        /// <summary>
        /// Version string used for the built assemblies.
        /// </summary>
        public const string Version = "4.52.6377.0404";
    }
}
