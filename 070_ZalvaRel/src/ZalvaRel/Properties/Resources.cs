namespace ZalvaRel.Properties
{
  /// <summary>
  /// Messages of the report comparer.
  /// </summary>
  internal static class Resources
  {
    internal static string ExpectRootElement => "The report has no root element.";

    internal static string ExpectMsDataInstanceAttribute => "The root element has no msdata attribute.";

    internal static string ExpectValueContent => "The msdata attribute has no value.";

    internal static string TablesFromXmlNotEqual => "The reports are of different tables.";
  }
}
