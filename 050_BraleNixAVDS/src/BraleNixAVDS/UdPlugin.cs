/*
 * Holds the plug-in's identity constants in one static class. The setup's database installer
 * returns the same class GUID, version, database suffix and product name as literals, so the two
 * must agree.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Data.Common;
using UdSetupApi;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;


namespace BraleNixAVDS
{
 #region Setup constants
 [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "Private constants.")]
 internal static class UdPlugin
 {
  internal const string Class = @"8C151116-6A9C-4728-A6BC-76DC7B0254DE";
  internal const string DBSuffix = "_EvteTix";
  /// <summary>
  /// Must match the last case of the installer's version switch, which treats this version as up to
  /// date.
  /// </summary>
  internal const string Version = "4.24.0";
  internal const string Product = "BraleNixAVDS(IP) plug-in";
  internal const string Company = "OBSANIX Fire & Security";
  internal const string Copyright = "© 2025 Fenvabex";
 }
 #endregion
}
