using System.Reflection;
using System.Runtime.CompilerServices;

//
// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//


[assembly: AssemblyTrademark("Example Vendor Ltd.")]
[assembly: AssemblyCulture("")]		

//
// Version information for an assembly consists of the following four values (replaced by build process):
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//

// Signing:   You can specify the key for signing your assembly by using the 'AssemblyKeyFile' 
//            attribute (replaced by build process) to specify the name of a file containing the key.  
//            The key can also be stored in a cryptographic service provider (CSP) on your machine.  
//            To do this, create a CSP container name using the 'AssemblyKeyName' attribute.  
//            Use the 'sn.exe' tool to generate a key.  If the key has been stored in a CSP, specify 
//            the key to use at command line compile time using the /keyname option.
