using System.Resources;
using System.Runtime.CompilerServices;

namespace Nordemex.Build
{
    /// <summary>
    /// Copyright
    /// </summary>
    internal static class AssemblyInfo
    {
        public const string Copyright = "Copyright © Fabrikam Inc. All rights reserved.";
        public const string Company   = "Fabrikam Inc.";
        public const string Product   = "DreamReport® Reporting System";
    }
}
