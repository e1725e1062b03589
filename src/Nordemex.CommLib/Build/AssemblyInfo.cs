using System;

namespace Nordemex.Build {
    /// <summary>
    /// Сборка пишет Copyright
    /// </summary>
    internal static class AssemblyInfo {
        // must be const, because not full [assembly:AssemblyCopyright] will cause an error
        public const String Company = "Contoso Corp.";
        public const String Product = "DreamReport® Reporting System";
        public const String Copyright = "Copyright © Contoso Corp. All rights reserved.";
    }
}
