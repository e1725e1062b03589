namespace Nordemex.Build
{
    static class AssemblyInfo
    {
        public const string Company = "Contoso Industrial Ltd.";
        public const string Product = "DreamReport® Reporting System";
        public const string Copyright = "Copyright © Contoso Industrial Ltd. All rights reserved.";
    }

    static class VersionInfo
    {
        /// <summary>
        /// Attribute arguments require constants, so this must remain const.
        /// </summary>
        public const string Version = "4.52.6377.0404";
    }
}
