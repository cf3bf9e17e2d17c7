/*
 * Pairs an original XML element with its modified counterpart.
 */
using System.Xml.Linq;

internal struct XmlNodePair
{
  public XElement Original;
  public XElement Modified;
}
