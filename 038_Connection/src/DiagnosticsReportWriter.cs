/*
 * Collects common panel settings and writes them into a diagnostics XML report under a PanelCommon
 * element. The constructor queues one read request per setting, per device id from 1 to the
 * configured AFB and AF counts. Each request carries the callback that turns its reply into XML.
 * The AF and AFB callbacks fill _entries. The time-of-day request is queued last and its callback
 * reads _entries: it marks entries whose instance number is below 27 and writes a status element
 * for the marked entries whose state bits match. A null reply to any callback means that nothing
 * is written for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ace;
using Ace.Ats;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZalvaRel.IoC;

/// <summary>
/// Write common panel parameters from the PanelCommon class.
/// </summary>
sealed class DiagnosticsReportWriter : DiscoveryTask
{
    /// <summary>
    /// Converts raw numeric values to display text, keyed by message id; obtained from the panel
    /// connection's resolver.
    /// </summary>
    readonly IValueTranslator _valueTranslator;
    /// <summary>
    /// One entry per distinct device id reported by the AF or AFB callbacks; timeOfDayCallback
    /// later reads these entries and sets their flags.
    /// </summary>
    List<ReportEntry> _entries;

    /// <summary>
    /// Construct writer.
    /// </summary>
    internal DiagnosticsReportWriter(PanelDeviceCache writer, XmlWriter xmlWriter) : base(writer, xmlWriter, @"PanelCommon")
    {
        _valueTranslator = writer.GetPanelConnection().Resolve<IValueTranslator>();
        _entries = new List<ReportEntry>();
        // build list of messages to read
        var alarmActionTimeoutMessage = CreateFactoryMessage(@"ALARM_ACTION_TIMOUT");
        var alarmActionTimeout10Message = CreateFactoryMessage(@"AAT10");
        var alarmActionTimeout11Message = CreateFactoryMessage(@"AAT11");

        // These counts set how many per-device requests are queued below; a count of 0 queues none
        // for that kind.
        var afbCount = (int) writer.GetPanelConnection().GetPropertyOrDefault(@"PANELCOMMON_AFB_COUNT", typeof(int));
        var afCount = (int) writer.GetPanelConnection().GetPropertyOrDefault(@"PANELCOMMON_AF_COUNT", typeof(int));

        AddRequest(new PendingRequest(false, false, 0, CreatePanelMessage(@"TIME_ASSIGNMENT"), assignTimeCallback));
        AddRequest(new PendingRequest(false, false, 0, CreatePanelMessage(@"SOUND"), alarmActionTimeout));
        // AFB ids run from 1 to afbCount inclusive, one request each.
        for (var i = 1; i <= afbCount; i++)
            AddRequest(new PendingRequest(false, true, i, alarmActionTimeoutMessage, afbTimeoutCallback));
        for (var i = 1; i <= afCount; i++)
        {
            // Each AF id gets three requests built from different factory messages, so afCount of
            // 2 queues six requests.
            AddRequest(new PendingRequest(true, false, i, alarmActionTimeoutMessage, afTimeoutCallback));
            AddRequest(new PendingRequest(true, false, i, alarmActionTimeout10Message, alarmActionTimeout10));
            AddRequest(new PendingRequest(true, false, i, alarmActionTimeout11Message, alarmActionTimeout11));
        }


        var timeOfDay = CreatePanelMessage(@"PANELCOMMON_TIME_OF_DAY");
        // Queued after all requests that add to _entries, since its callback reads those entries.
        AddRequest(new PendingRequest(false, false, 0, timeOfDay, timeOfDayCallback));
    }

    /// <summary>
    /// Scans each entry's Instance for "PANELCOMMON_AAT_S" followed by digits and sets IsUnderLimit
    /// when that number is below 27. For example, "PANELCOMMON_AAT_S12" sets true and
    /// "PANELCOMMON_AAT_S30" sets false. Entries that do not match, and entries whose check throws
    /// (such as a null Instance), keep their previous flag. The result is true when at least one
    /// entry is flagged.
    /// </summary>
    bool assignTimeCallback()
    {
        foreach (var entry in _entries)
        {
            try
            {
                var match = System.Text.RegularExpressions.Regex.Match(entry.Instance,
                    @"PANELCOMMON_AAT_S(\d+)");
                if (match.Success)
                {
                    var groupSysId = int.Parse(match.Groups[1].Value);
                    entry.IsUnderLimit = groupSysId < 27;
                }
            }
            catch (Exception)
            {
            }
        }
        return _entries.Exists(p => p.IsUnderLimit);
    }

    /// <summary>
    /// Combines a minutes property and a seconds property of the reply into one value through
    /// ArrayMath.ScaleWithLimits; the alarmActionTimeout10 and alarmActionTimeout11 callbacks use
    /// this value as their default.
    /// </summary>
    static int assignTimeAanT(IMessage count)
    {
        var aT = (int)count.GetProperty(@"PNLCMN_AANT_AT_m", 0, typeof(int));
        var aaseconds = (byte)count.GetProperty(@"PNLCMN_AANT_AT_s", 0, typeof(byte));
        return ArrayMath.ScaleWithLimits(aT, aaseconds);
    }

    /// <summary>
    /// Static overload used by the alarmActionTimeout10 callback; it combines the AANT10 minutes
    /// and seconds properties through ArrayMath.PercentOfScale.
    /// </summary>
    static int alarmActionTimeout10(IMessage count)
    {
        var aT = (int)count.GetProperty(@"PNLCMN_AANT10_AT_m", 0, typeof(int));
        var aaseconds = (byte)count.GetProperty(@"PNLCMN_AANT10_AT_s", 0, typeof(byte));
        return ArrayMath.PercentOfScale(aT, aaseconds);
    }

    static string AaToString(int aaValue)
    {
        // Divides by 1000 and keeps two decimals with at least one integer digit, so 1500 gives
        // "1.50" and 250 gives "0.25".
        return string.Format(@"{0:#0.00}", aaValue/1000.0);
    }
    /// <summary>
    /// Formats the same way as AaToString.
    /// </summary>
    static string AaToTimeString(int aaValue)
    {
        return string.Format(@"{0:#0.00}", aaValue / 1000.0);
    }

    void assignTimeCallback(PendingRequest count, IMessage message, AtsFaultException ex)
    {
        // The current time is taken in UTC before the null check and is used as "now" for both
        // drift figures below.
        DateTime dt = DateTime.Now.ToUniversalTime();
        if (message == null) return;
        var prevAssignTime = (DateTime)message.GetProperty(@"PNLCMN_DST_AT", 0, typeof(DateTime));
        var panelTimeZone = GetPanelHost().GetPanelConnection().GetTimeZoneInfo();
        GetXmlWriter().WriteStartElement(@"TimeAssignment");

        // system time info
        GetXmlWriter().WriteStartElement(@"System");
        GetXmlWriter().WriteElementString(@"Standard", TimeZone.CurrentTimeZone.StandardName);
        GetXmlWriter().WriteElementString(@"Daylight", TimeZone.CurrentTimeZone.DaylightName);
        GetXmlWriter().WriteElementString(@"UtcOffset", TimeZone.CurrentTimeZone.GetUtcOffset(dt.ToLocalTime()).ToString());
        GetXmlWriter().WriteElementString(@"IsDayLightSavingTime", TimeZone.CurrentTimeZone.IsDaylightSavingTime(dt.ToLocalTime())?@"true": @"false");
        GetXmlWriter().WriteEndElement();
        
        // panel time info
        GetXmlWriter().WriteStartElement(@"Panel");
        // The panel's UTC offset is shown as text produced by the value translator, not as the raw
        // number.
        GetXmlWriter().WriteElementString(@"UtcOffset", formatValue(@"PNLCMN_TZ_m", panelTimeZone.Utc));
        
        if (panelTimeZone.DaylightEnabled)
        {
            // Month values are reduced by one before translation; week values are passed
            // unchanged.
            GetXmlWriter().WriteElementString(@"StartDaylightMonth", formatValue(@"PNLCMN_DST_M", panelTimeZone.StartDaylightMonth - 1));
            GetXmlWriter().WriteElementString(@"StartDaylightWeek", formatValue(@"PNLCMN_DST_W", panelTimeZone.StartDaylightWeek));
            GetXmlWriter().WriteElementString(@"EndDaylightMonth", formatValue(@"PNLCMN_DST_M", panelTimeZone.EndDaylightMonth - 1));
            GetXmlWriter().WriteElementString(@"EndDaylightWeek", formatValue(@"PNLCMN_DST_W", panelTimeZone.EndDaylightWeek));
        }
        else
        {
            // When the panel has daylight saving disabled, all four daylight fields show the
            // localized not-available text.
            var notAvailableText = CultureResources.GetString(@"$CrcHostingApp_NotAvailableText");
            GetXmlWriter().WriteElementString(@"StartDaylightMonth", notAvailableText);
            GetXmlWriter().WriteElementString(@"StartDaylightWeek", notAvailableText);
            GetXmlWriter().WriteElementString(@"EndDaylightMonth", notAvailableText);
            GetXmlWriter().WriteElementString(@"EndDaylightWeek", notAvailableText);
        }
        GetXmlWriter().WriteEndElement();

        // The first block is stamped with the previous assignment time and gets now minus that
        // time; the second is stamped with now and gets the opposite sign. For example, a previous
        // assignment 1.5 seconds ago gives 1500 and -1500 milliseconds.
        writePanelTimeInformation(GetXmlWriter(), @"TimeSynchonization", panelTimeZone, prevAssignTime,
            dt - prevAssignTime);
        writePanelTimeInformation(GetXmlWriter(), @"TimeAssignment", panelTimeZone, dt,
            prevAssignTime - dt);
        GetXmlWriter().WriteEndElement();
    }

    void alarmActionTimeout(PendingRequest count, IMessage message, AtsFaultException ex)
    {
        if (message == null)
        {
            return;
        }
        GetXmlWriter().WriteStartElement(@"AAT");
        // Default, cut and extend values are each written both raw and as seconds through
        // AaToString or AaToTimeString.
        var aT = (int)message.GetProperty(@"PNLCMN_AAT_AT_m", 0, typeof(int));
        var aaseconds = (int)message.GetProperty(@"PNLCMN_AAT_AT_s", 0, typeof(int));
        var extn = (int)message.GetProperty(@"PNLCMN_AAT_EXT", 0, typeof(int));
        GetXmlWriter().WriteStartElement(@"Default");
        GetXmlWriter().WriteElementString(@"Value", aT.ToString());
        GetXmlWriter().WriteElementString(@"Time", AaToString(aT));
        GetXmlWriter().WriteEndElement();
        GetXmlWriter().WriteStartElement(@"Cut");
        GetXmlWriter().WriteElementString(@"Value", aaseconds.ToString());
        GetXmlWriter().WriteElementString(@"Time", AaToString(aaseconds));
        GetXmlWriter().WriteEndElement();
        GetXmlWriter().WriteStartElement(@"Extend");
        GetXmlWriter().WriteElementString(@"Value", extn.ToString());
        GetXmlWriter().WriteElementString(@"Time", AaToTimeString(extn));
        GetXmlWriter().WriteEndElement();
        GetXmlWriter().WriteStartElement(@"ExtenedTime");
        // Reads the sixteen fixed properties PNLCMN_ATN1_AT to PNLCMN_ATN16_AT, one Index element
        // each.
        for (int i = 1; i <= 16; i++)
        {
            var atnE = (int)message.GetProperty($@"PNLCMN_ATN{i}_AT", 0, typeof(int));
            GetXmlWriter().WriteStartElement(@"Index");
            GetXmlWriter().WriteElementString(@"Value", i.ToString());
            GetXmlWriter().WriteElementString(@"Seconds", atnE.ToString());
            GetXmlWriter().WriteEndElement();
        }
        GetXmlWriter().WriteEndElement();
        GetXmlWriter().WriteEndElement();
    }

    /// <summary>
    /// Converts the number to its decimal text and asks the translator for the display form under
    /// the given message id.
    /// </summary>
    string formatValue(string messageId, int shortValue)
    {
        return _valueTranslator.FormatValue(messageId, shortValue.ToString());
    }

    void alarmActionTimeout10(PendingRequest count, IMessage message, AtsFaultException ex)
    {
        // Replies whose id does not match the expected message id are ignored, as are null
        // replies.
        if (message == null || !StringComparer.Ordinal.Equals(StringResolver.Lookup(1061112268), message.Info.Id))
        {
            return;
        }
        // Calls the static overloads: the ScaleWithLimits value is the default, and each raw index
        // value is scaled against it below.
        var deafultAat = assignTimeAanT(message);
        var deafultAat10 = alarmActionTimeout10(message);
        GetXmlWriter().WriteStartElement(StringResolver.Lookup(1061112342));
        GetXmlWriter().WriteElementString(@"Id", count.GetDeviceId().ToString());
        GetXmlWriter().WriteStartElement(StringResolver.Lookup(1061112325));
        GetXmlWriter().WriteElementString(@"Value", deafultAat.ToString());
        GetXmlWriter().WriteElementString(@"Time", AaToString(deafultAat));
        GetXmlWriter().WriteEndElement();
        GetXmlWriter().WriteStartElement(StringResolver.Lookup(1061112439));
        GetXmlWriter().WriteElementString(@"Value", deafultAat10.ToString());
        GetXmlWriter().WriteElementString(@"Time", AaToTimeString(deafultAat10));
        GetXmlWriter().WriteEndElement();
        GetXmlWriter().WriteStartElement(@"ExtenedTime");
        // Indexes run from 1 up to and including message.Count; each writes the index, the raw
        // value, the value scaled by ScaleRoundedPercent with its time text, and the packed and
        // gauge forms of the raw value.
        for (int i = 1; i <= message.Count; i++)
        {
            var rawValue = (int)message.GetProperty(StringResolver.Lookup(1061112441), i, typeof(int));
            var scaledValue = ArrayMath.ScaleRoundedPercent(rawValue, deafultAat);
            GetXmlWriter().WriteStartElement(@"Index");
            GetXmlWriter().WriteElementString(@"Value", i.ToString());
            GetXmlWriter().WriteElementString(StringResolver.Lookup(1061041187), rawValue.ToString());
            GetXmlWriter().WriteElementString(@"Value", scaledValue.ToString());
            GetXmlWriter().WriteElementString(@"Time", AaToString(scaledValue));
            GetXmlWriter().WriteElementString(@"Seconds", ArrayMath.GetPackedCode(rawValue));
            GetXmlWriter().WriteElementString(StringResolver.Lookup(1061112415), ArrayMath.FormatGaugeText(rawValue));
            GetXmlWriter().WriteEndElement();
        }
        GetXmlWriter().WriteEndElement();
        GetXmlWriter().WriteEndElement();
    }

    void alarmActionTimeout11(PendingRequest count, IMessage message, AtsFaultException ex)
    {
        if (message == null || !StringComparer.Ordinal.Equals(StringResolver.Lookup(1061112388), message.Info.Id))
        {
            return;
        }
        // Writes only the device id and the default value block; unlike the AANT10 callback, this
        // one writes no per-index values.
        var deafultAat = assignTimeAanT(message);
        GetXmlWriter().WriteStartElement(StringResolver.Lookup(1061112471));
        GetXmlWriter().WriteElementString(@"Id", count.GetDeviceId().ToString());
        GetXmlWriter().WriteStartElement(StringResolver.Lookup(1061112325));
        GetXmlWriter().WriteElementString(@"Value", deafultAat.ToString());
        GetXmlWriter().WriteElementString(@"Time", AaToString(deafultAat));
        GetXmlWriter().WriteEndElement();
        GetXmlWriter().WriteEndElement();
    }

    void timeOfDayCallback(PendingRequest count, IMessage message, AtsFaultException ex)
    {
        // Called first, so the flags reflect every entry collected so far, whether or not the
        // reply is usable.
        bool anyUnderLimit = assignTimeCallback();
        if (message == null || !StringComparer.Ordinal.Equals(@"PANELCOMMON_TIME_OF_DAY", message.Info.Id))
        {
            // Without a usable time-of-day reply, an element is written for every flagged entry
            // with no state check.
            if (anyUnderLimit)
            {
                foreach (var entry in _entries.Where(e => e.IsUnderLimit))
                {
                    GetXmlWriter().WriteStartElement(StringResolver.Lookup(1061112571));
                    GetXmlWriter().WriteElementString(@"Id", entry.Index.ToString());
                    GetXmlWriter().WriteStartElement(StringResolver.Lookup(1061112543));
                    GetXmlWriter().WriteElementString(StringResolver.Lookup(1061112516), StringResolver.Lookup(1061112520));
                    GetXmlWriter().WriteEndElement();
                    GetXmlWriter().WriteEndElement();
                }
            }
            return;
        }

        if (anyUnderLimit)
        {
            var states = (byte[])message.GetProperty(StringResolver.Lookup(1061045236), 0, typeof(byte[]));
            foreach (var entry in _entries.Where(e => e.IsUnderLimit))
            {
                // Each id has four bytes after a two-byte prefix, so index 1 starts at offset 2
                // and index 3 starts at offset 10.
                var offset = 2 + (entry.Index - 1) * 4;
                // An entry is written only when its byte lies inside the array and has all bits of
                // the mask 124 set; ids beyond the array end are skipped.
                if (states.Length > offset && (states[offset] & 124) == 124)
                {
                    GetXmlWriter().WriteStartElement(StringResolver.Lookup(1061112624));
                    GetXmlWriter().WriteElementString(@"Id", entry.Index.ToString());
                    GetXmlWriter().WriteStartElement(StringResolver.Lookup(1061112543));
                    GetXmlWriter().WriteElementString(StringResolver.Lookup(1061112516), StringResolver.Lookup(1061112520));
                    GetXmlWriter().WriteEndElement();
                    GetXmlWriter().WriteEndElement();
                }
            }
        }
    }

    void afbTimeoutCallback(PendingRequest count, IMessage message, AtsFaultException ex)
    {
        if (message == null)
        {
            // A null reply adds no entry, and the device id is passed to RemoveRequestsByCode.
            RemoveRequestsByCode(count.GetDeviceId());
            return;
        }
        addEntry(StringResolver.Lookup(1061112623), count.GetDeviceId(), message);
    }

    void afTimeoutCallback(PendingRequest count, IMessage message, AtsFaultException ex)
    {
        if (message == null)
        {
            // Same as the AFB case, except that the id goes to RemoveRequestsByIndex.
            RemoveRequestsByIndex(count.GetDeviceId());
            return;
        }
        addEntry(StringResolver.Lookup(1061112605), count.GetDeviceId(), message);
    }

    void addEntry(string idName, int id, IMessage message)
    {
        // Instance text is read only when the reply's id equals the expected message id; otherwise
        // it stays null.
        string instance = StringResolver.Lookup(1061051684).Equals(message.Info.Id)
            ? (string)message.GetProperty(StringResolver.Lookup(1061051869), 0, typeof(string))
            : null;
        // The raw element is written on every call, even when the id is already in _entries.
        writeRawValue(GetXmlWriter(), idName, id, instance);
        // Entries are keyed by id alone, so if an AF and an AFB report the same id, only the first
        // is recorded.
        if (!_entries.Any(e => e.Index == id))
        {
            var entry = new ReportEntry();
            entry.Instance = instance;
            entry.Name = idName;
            entry.Index = id;
            _entries.Add(entry);
        }
    }


    static void writeRawValue(XmlWriter writer, string idName, int id, string instance)
    {
        writer.WriteStartElement(idName);
        writer.WriteElementString(@"Id", id.ToString());
        writer.WriteElementString(@"Instance", instance);
        writer.WriteEndElement();
    }


    static void writePanelTimeInformation(XmlWriter writer, string tagName, AtsTimeZoneInfo timeInfo, DateTime time, TimeSpan ts)
    {
        writer.WriteStartElement(tagName);
        // The UTC time uses a fixed month-first pattern with milliseconds; the two local times use
        // the default ToString format.
        writer.WriteElementString(@"UtcTime", time.ToString(@"MM/dd/yyyy HH:mm:ss.fff"));
        writer.WriteElementString(@"LocalTime", time.ToLocalTime().ToString());
        writer.WriteElementString(@"PanelLocalTime", timeInfo.ConvertToLocal(time).ToString());
        // Math.Round uses banker's rounding, so 1500.5 ms becomes "1500" and 1501.5 ms becomes
        // "1502".
        writer.WriteElementString(@"DriposInMillis", Math.Round(ts.TotalMilliseconds).ToString());
        writer.WriteElementString(@"DripoTimespan", ts.ToString());
        writer.WriteEndElement();
    }

    /// <summary>
    /// Instance may be null when the reply did not carry one; in that case the entry can never be
    /// flagged.
    /// </summary>
    sealed class ReportEntry
    {
        public string Instance { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }

        // Set for instances whose group number is below 27.
        public bool IsUnderLimit { get; set; }
    }
}
