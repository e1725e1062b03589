using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyCompany("Example Vendor Ltd.")]
[assembly: AssemblyProduct("DreamReport® Reporting System")]
[assembly: AssemblyCopyright("Copyright © Example Vendor Ltd. All rights reserved.")]
[assembly: AssemblyVersion("4.52.6377.0404")]

namespace Nordemex.Build
{
    static class AssemblyInfo
    {
        public const string Company     = "Example Vendor Ltd.";
        public const string Product     = "DreamReport® Reporting System";
        public const string Copyright   = "Copyright © Example Vendor Ltd. All rights reserved.";
    }

    static class VersionInfo
    {
        /// <summary>
        /// This must match the AssemblyVersion attribute above, since the two are separate
        /// literals.
        /// </summary>
        public const string Version     = "4.52.6377.0404";
    }
}
