/*
 * Holds the build's version string as a single compile-time constant.
 */
namespace Nordemex.Build
{
    static class VersionInfo {
      public const string Version = "4.52.6377.0404";
    }
}
