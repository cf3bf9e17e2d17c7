/*
 * Describes one panel command through the PanelCommandBase overrides. These are a static map of
 * property names to texts, the message id, the command-id and result-code property names, and a
 * localized display name. Every value except the display name comes from StringTable.
 */
using SYTELOR.Config;
using System.Collections.Generic;

internal sealed class LocalizedTexts : PanelCommandBase
{
   /// <summary>
   /// Static, so it is built once for the type and shared by every instance. A repeated key would
   /// make the collection initializer throw during type initialization; repeated values are
   /// allowed, and two keys here map to the same value entry.
   /// </summary>
   private static readonly Dictionary<string, string> texts = new Dictionary<string, string> {
      { StringTable.tg(-1149625755), StringTable.tg(-1149625783) },
      { StringTable.tg(-1149625786), StringTable.tg(-1149625430) },
      { StringTable.tg(-1149625413), StringTable.tg(-1149625470) },
      { StringTable.tg(-1149625451), StringTable.tg(-1149625371) },
      { StringTable.tg(-1149625346), StringTable.tg(-1149625408) },
      { StringTable.tg(-1149625377), StringTable.tg(-1149625567) },
      { StringTable.tg(-1149625540), StringTable.tg(-1149625588) },
      { StringTable.tg(-1149625584), StringTable.tg(-1149625500) },
      { StringTable.tg(-1149625483), StringTable.tg(-1149625507) },
      { StringTable.tg(-1149631314), StringTable.tg(-1149631351) },
      { StringTable.tg(-1149631331), StringTable.tg(-1149631264) },
      { StringTable.tg(-1149631248), StringTable.tg(-1149625408) },
      { StringTable.tg(-1149631293), StringTable.tg(-1149631443) },
      { StringTable.tg(-1149631440), StringTable.tg(-1149631462) },
      { StringTable.tg(-1149631391), StringTable.tg(-1149631413) },
      { StringTable.tg(-1149631394), StringTable.tg(-1149631048) },
      { StringTable.tg(-1149631089), StringTable.tg(-1149630999) },
      { StringTable.tg(-1149630980), StringTable.tg(-1149631034) },
      { StringTable.tg(-1149631187), StringTable.tg(-1149631177) },
      { StringTable.tg(-1149631203), StringTable.tg(-1149631130) },
      { StringTable.tg(-1149631153), StringTable.tg(-1149630808) },
      { StringTable.tg(-1149630785), StringTable.tg(-1149630824) },
      { StringTable.tg(-1149630737), StringTable.tg(-1149630776) },
      { StringTable.tg(-1149630753), StringTable.tg(-1149630920) },
      { StringTable.tg(-1149630961), StringTable.tg(-1149630872) },
      { StringTable.tg(-1149630849), StringTable.tg(-1149630888) },
      { StringTable.tg(-1149630545), StringTable.tg(-1149630582) },
      { StringTable.tg(-1149630573), StringTable.tg(-1149630466) },
      { StringTable.tg(-1149630521), StringTable.tg(-1149630686) },
      { StringTable.tg(-1149630709), StringTable.tg(-1149630698) },
      { StringTable.tg(-1149630593), StringTable.tg(-1149630630) },
      { StringTable.tg(-1149632349), StringTable.tg(-1149632370) },
      { StringTable.tg(-1149632361), StringTable.tg(-1149632258) },
      { StringTable.tg(-1149632317), StringTable.tg(-1149632470) },
      { StringTable.tg(-1149632449), StringTable.tg(-1149632488) },
      { StringTable.tg(-1149632403), StringTable.tg(-1149632434) },
      { StringTable.tg(-1149632425), StringTable.tg(-1149632120) },
      { StringTable.tg(-1149632111), StringTable.tg(-1149632014) },
};

   /// <summary>
   /// Returns the shared dictionary itself rather than a copy, so any change a caller makes is seen
   /// by all instances.
   /// </summary>
   internal override Dictionary<string, string> PropertyMap { get { return texts; } }
   internal override string MsgID { get { return StringTable.tg(-1149632037); } }
   internal override string GetCommandIdProperty { get { return StringTable.tg(-1149632219); } }
   /// <summary>
   /// The display name is the only member taken from Messages rather than StringTable.
   /// </summary>
   internal override string GetDisplayName { get { return Messages.GetLocalizedTexts(); } }
   /// <summary>
   /// The result-code property and the value property are read from the same string table entry, so
   /// a single property serves as both.
   /// </summary>
   internal override string GetResultCodeProperty { get { return StringTable.tg(-1149626460); } }
   internal override string GetValueProperty () { return StringTable.tg(-1149626460); }

   /// <summary>
   /// Has no state of its own; every value comes from the static map or the overridden members.
   /// </summary>
   public LocalizedTexts ()
   {
   }
}
