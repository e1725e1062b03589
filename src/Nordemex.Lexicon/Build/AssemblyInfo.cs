namespace Nordemex.Build
{
	/// <summary>
	/// The static class serves as a very lightweight assembly meta-info container.
	/// </summary>
	internal static class AssemblyInfo
	{
		// the product related info
		public const string Company = "Example Vendor Inc.";
		public const string Product = "DreamReport® Reporting System";
		public const string Copyright = "Copyright © Example Vendor Inc. All rights reserved.";
	}
}
