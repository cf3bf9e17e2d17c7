/*
 * Loads an XML resource once at construction and indexes each selected node as a ConnectionConfig,
 * keyed by one of its attributes; after that, lookups only read the dictionary.
 */
using System.Collections.Generic;
using System.IO;
using SYTELOR.Config;
using System.Xml;

internal sealed class ConfigIndex
{
   private readonly Dictionary<string, ConnectionConfig> entries;

   internal ConfigIndex ()
   {
      entries = new Dictionary<string, ConnectionConfig>();
      var document = new XmlDocument();
      using (Stream stream = new LoaderStream ( StringTable.tg(-1149629777) )) { document.Load ( stream ); }
      foreach (XmlNode node in document.SelectNodes ( StringTable.tg(-1149629775) )) {
         // A repeated attribute value makes Dictionary.Add throw, so the constructor fails rather
         // than keeping either entry.
         entries.Add ( node.Attributes[StringTable.tg(-1149630105)].Value, new ConnectionConfig ( node ) );
      }
   }

   internal bool ContainsEntry ( string id )
   {
      return entries.ContainsKey ( id );
   }

   internal bool TryGetEntry ( string id, out ConnectionConfig config )
   {
      return entries.TryGetValue ( id, out config );
   }
}
