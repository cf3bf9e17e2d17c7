using System.Reflection;
using System.Diagnostics;
using System.Resources;

// This code was auto-generated.

[DebuggerNonUserCode()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed partial class ResourceStrings
{
  private static System.Resources.ResourceManager resourceManager;
  private static System.Globalization.CultureInfo culture;

  internal ResourceStrings()
  { }

  internal static System.Resources.ResourceManager GetResourceManager()
  {
    if ((resourceManager == null))
    {
      resourceManager = new System.Resources.ResourceManager(StringResolver.DecodeString(-1111946053), typeof(ResourceStrings).Assembly);
    }
    return resourceManager;
  }

  internal static System.Globalization.CultureInfo GetCulture()
  {
    return culture;
  }

  internal static void SetCulture(System.Globalization.CultureInfo value)
  {
    culture = value;
  }

  internal static string GetText1()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111946098), culture);
  }

  internal static string GetText2()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111946092), culture);
  }

  internal static string GetText3()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111945998), culture);
  }

  internal static string GetText4()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111946204), culture);
  }

  internal static string GetText5()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111945863), culture);
  }

  internal static string GetText6()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111946228), culture);
  }

  internal static string GetText7()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111946211), culture);
  }

  internal static string GetText8()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111945961), culture);
  }

  internal static string GetText9()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111945893), culture);
  }

  internal static string GetText10()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111946140), culture);
  }

  internal static string GetText11()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111946161), culture);
  }

  internal static string GetText12()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111946155), culture);
  }

  internal static string GetText13()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111945281), culture);
  }

  internal static string GetText14()
  {
    return GetResourceManager().GetString(StringResolver.DecodeString(-1111945318), culture);
  }
}
