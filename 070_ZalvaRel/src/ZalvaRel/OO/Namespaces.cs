/*
 * Holds XML namespace URIs as constants for reading and writing OpenDocument files, plus one for
 * spreadsheet formulas. Each is named after its usual prefix, so qualified names can be built from
 * a prefix and a local name. Because they are const, their values are compiled into the calling
 * code, so changing one means rebuilding every caller.
 */
namespace ZalvaRel.OO
{
  public static class Namespaces
  {
    // ODF 1.1
    public const string dc = "http://purl.org/dc/elements/1.1/";
    public const string draw = "urn:oasis:names:tc:opendocument:xmlns:drawing:1.0";
    public const string fo = "urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0";
    public const string manifest = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0";
    public const string meta = "urn:oasis:names:tc:opendocument:xmlns:meta:1.0";
    public const string msoxl = "http://schemas.microsoft.com/office/excel/formula";
    public const string number = "urn:oasis:names:tc:opendocument:xmlns:datastyle:1.0";
    public const string office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
    public const string table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
    public const string text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
    public const string style = "urn:oasis:names:tc:opendocument:xmlns:style:1.0";
    public const string svg = "urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0";
    public const string xlink = "http://www.w3.org/1999/xlink";
  }
}
