using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;

// Information about this assembly is defined by the following
// attributes. 
//
// change them to the information which is associated with the assembly
// you compile.

[assembly: AssemblyTitle("")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyProduct(Nordemex.Build.AssemblyInfo.Product)]
[assembly: AssemblyCompany(Nordemex.Build.AssemblyInfo.Company)]
[assembly: AssemblyCopyright(Nordemex.Build.AssemblyInfo.Copyright)]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion(Nordemex.Build.VersionInfo.Version)]
[assembly: System.Resources.NeutralResourcesLanguageAttribute("en")]
[assembly: FileIOPermissionAttribute(SecurityAction.RequestMinimum, Unrestricted = true)]
[assembly: System.Diagnostics.Debuggable(false, false)]
[assembly: ComVisible(false)]
[assembly: CLSCompliant(true)]
