using System;
using System.Security.Cryptography;

namespace Nordemex.Build
{
	static internal class AssemblyInfo
	{
		public const string Company                 = "Example Corp.";
		public const string Product                 = "DreamReport® Reporting System";
		public const string Copyright				= "Copyright © Example Corp. All rights reserved.";
	}

	static internal class VersionInfo
	{
		public const string Version = "4.52.6377.0404";
	}
}
