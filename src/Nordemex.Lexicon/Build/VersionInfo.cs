namespace Nordemex.Build
{
	/// <summary>
	/// The static class serves as the product version container.
	/// </summary>
	internal static class VersionInfo
	{
		/// <summary>
		/// Version is in major.minor.build.revision form; each part must fit in 16 bits if this is
		/// used as an assembly version.
		/// </summary>
		public const string Version = "4.2.4802.0306";
	}
}
