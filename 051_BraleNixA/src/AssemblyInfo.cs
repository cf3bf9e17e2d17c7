using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using BraleNixA;
 
// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly : Guid("53ED5867-1FC1-413B-8558-D51D02D3ACEF")]
[assembly : AssemblyVersion(UdPlugin.Version)]
