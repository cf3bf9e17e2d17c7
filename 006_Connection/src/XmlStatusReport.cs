/*
 * Builds an XML status report for a panel from a series of queued requests whose reply callbacks
 * each write one section to the shared XmlWriter. The constructor reads the page counts from the
 * panel's configuration and enqueues, in order, a panel time request, a timers request, one entry
 * request per sensitivity page, three requests per zone page, and finally a sensitivity assignment
 * request. The zone and detector entry callbacks write name elements and also record each index in
 * entryList. The last callback, ProcessEventTempBlock, uses entryList to decide which entries
 * count as temporarily blocked and checks them against a bit array from its reply. Each callback
 * opens and closes its own XML elements, so the sections stay balanced whatever order they are
 * written in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ace;
using Ace.Ats;
using BraleNix.Utilities;

/// <summary>
/// Writes the panel time, timers, sensitivities and temporary blocks as XML.
/// </summary>
sealed class XmlStatusReport : DeviceDiscoveryBase
{
    #region Private Member
    //Entries read from the panel
    private List<ReportEntry> entryList;
    #endregion

    /// <summary>
    /// Constructor for the status report
    /// </summary>
    internal XmlStatusReport(PanelStatusSync panel, XmlWriter writer)
        : base(panel, writer, "Config")
    {
        // Shared between the callbacks: AddEntry adds to it, and ProcessConfiguration and
        // ProcessEventTempBlock read it. ProcessEventTempBlock only sees entries added before it
        // runs.
        entryList = new List<ReportEntry>();

        int sensitivityPages;
        int zonePages;

        // One message object per kind is built here and passed to every page request of that kind,
        // with the page told apart by the index given to PendingRequest.
        IMessage configReply = this.CreateMessage(MessageNames.GetConfiguration);
        IMessage sensitivityReply = this.CreateMessage(MessageNames.GetSensitivities);
        IMessage zoneReply = this.CreateMessage(MessageNames.GetZones);

        // Both counts come from the cached configuration, and a count of 0 queues no requests in
        // the matching loop below.
        sensitivityPages = (int)panel.GetConfig().GetProperty(PropertyNames.SensitivityAssignmentBlockCount, typeof(Int32));
        zonePages = (int)panel.GetConfig().GetProperty(PropertyNames.ZoneBlockCount, typeof(Int32));

        // These two are queued first and carry index 0, because they are not tied to a page.
        this.Enqueue(new PendingRequest(false, false, 0, this.CreateRequest(MessageNames.GetPanelTime), ProcessEventPanelTime));
        this.Enqueue(new PendingRequest(false, false, 0, this.CreateRequest(MessageNames.GetTimers), ProcessEventTimers));

        // Page indexes start at 1, and e.GetIndex() returns them later to the callbacks.
        for (int i = 1; i <= sensitivityPages; ++i)
        {
            this.Enqueue(new PendingRequest(false, true, i, configReply, ProcessEventZoneEntry));
        }
        for (int i = 1; i <= zonePages; ++i)
        {
            // Each zone page queues three requests, for its detector entry, its sensitivity and
            // its zone setup. Three zone pages therefore add nine requests in the order D, S, Z,
            // D, S, Z, D, S, Z.
            this.Enqueue(new PendingRequest(true, false, i, configReply, ProcessEventDetectorEntry));
            this.Enqueue(new PendingRequest(true, false, i, sensitivityReply, ProcessEventSensitivity));
            this.Enqueue(new PendingRequest(true, false, i, zoneReply, ProcessEventZoneSetup));
        }

        IMessage assignmentReply = this.CreateRequest(MessageNames.GetSensitivityAssignment);
        // Queued last so that it comes after all the entry requests that fill entryList.
        this.Enqueue(new PendingRequest(false, false, 0, assignmentReply, ProcessEventTempBlock));
    }

    /// <summary>
    /// Sets each entry's temporary block flag from the leading number of its text, and returns
    /// whether any entry is flagged.
    /// </summary>
    private bool ProcessConfiguration()
    {
        System.Text.RegularExpressions.Match matcher;

        //Iterate through each entry and update its temporary block flag
        foreach (ReportEntry entry in entryList)
        {
            // A null text makes Regex.Match throw ArgumentNullException. That is swallowed, so the
            // entry keeps its current flag.
            try
            {
                // Takes one or two leading digits: "12 Hall" gives 12, "7" gives 7, and "123"
                // gives 12. Text with no leading digit does not match and leaves the flag
                // unchanged.
                matcher = System.Text.RegularExpressions.Regex.Match(entry.GetText(), @"^(\d{1,2})");
                if (matcher.Success)
                {
                    int level = int.Parse(matcher.Groups[1].Value);
                    // Levels 0 to 26 are flagged and 27 and above are cleared, so "12 Hall" is
                    // flagged and "30 Yard" is not.
                    entry.SetTempBlocked(level < 27);
                }
            }
            catch (Exception)
            {
            }
        }

        //Return true if any entry is temporarily blocked
        return (entryList.Exists(x => x.IsTempBlocked()));
    }

    private static int ProcessEventSensitivityConfig(IMessage message)
    {
        // The level count and the assignment maximum from the same reply are passed to
        // ValueConverter.ToThreshold.
        int nSensitivityLevels = (int)message.GetProperty(PropertyNames.NumberOfSensitivityLevels, 0, typeof(Int32));
        // The maximum is read as a byte and widened to int, so it is between 0 and 255.
        int i = (byte)message.GetProperty(PropertyNames.SensitivityAssignmentMaximum, 0, typeof(byte));

        return ValueConverter.ToThreshold(nSensitivityLevels, i);
    }

    private static int ProcessEventZoneConfig(IMessage message)
    {
        int nZones = (int)message.GetProperty(PropertyNames.NumberOfZones, 0, typeof(Int32));
        int i = (byte)message.GetProperty(PropertyNames.ZoneMaximum, 0, typeof(byte));
        return ValueConverter.ToDelay(nZones, i);
    }

    /// <summary>
    /// Formats a value given in thousandths
    /// </summary>
    private static string FormatThreshold(int value)
    {
        // Divides by 1000 and formats fixed-point using the current culture, so 1500 shows as 1.50
        // in an en-US culture.
        return (String.Format("{0:f}", value / 1000.0));
    }

    /// <summary>
    /// Formats a value given in thousandths
    /// </summary>
    private static string FormatDelay(int value)
    {
        return (String.Format("{0:f}", value / 1000.0));
    }

    /// <summary>
    /// A null reply writes nothing, so the report then has no panel time section.
    /// </summary>
    private void ProcessEventPanelTime(PendingRequest e, IMessage message, AtsFaultException ex)
    {
        if (message == null)
        {
            return;
        }

        // Both times in this section are handled as UTC; local and panel-zone views are produced
        // by conversion in WritePanelTime.
        DateTime now = DateTime.Now.ToUniversalTime();
        DateTime serverTime = (DateTime)message.GetProperty(PropertyNames.LatestMessageDateTime, 0, typeof(DateTime));
        AtsTimeZoneInfo timeZoneInfo = this.GetContext().GetConfig().GetServerTimeZoneInfo();

        // This outer element stays open until the last line of the method, and the time zone and
        // time blocks are nested inside it.
        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagTempBlockSensitivityAssignment);

        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagTimezoneInfo);
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagStandardName, TimeZone.CurrentTimeZone.StandardName);
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagDaylightName, TimeZone.CurrentTimeZone.DaylightName);
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagUtcOffset, TimeZone.CurrentTimeZone.GetUtcOffset(now.ToLocalTime()).ToString());
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagDaylightIsOngoing, TimeZone.CurrentTimeZone.IsDaylightSavingTime(now.ToLocalTime()) ? XmlStringResources.TagValueDaylightIsActive : XmlStringResources.TagValueDaylightIsInactive);
        this.GetXmlWriter().WriteEndElement();

        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagPanelTimeZoneInfo);
        // The panel's configured offset and daylight saving rules are formatted by the
        // configuration's value formatter, keyed by property name.
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagPanelUtcOffset, this.FormatPanelTimeConfig(PropertyNames.TimeZoneOffset, timeZoneInfo.Utc));
        if (timeZoneInfo.DaylightEnabled)
        {
            // The months are passed one lower than stored in timeZoneInfo, while the weeks are
            // passed as stored.
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagDstStartMonth, this.FormatPanelTimeConfig(PropertyNames.StartDaylightMonth, timeZoneInfo.StartDaylightMonth - 1));
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagDstStartWeek, this.FormatPanelTimeConfig(PropertyNames.StartDaylightWeek, timeZoneInfo.StartDaylightWeek));
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagDstEndMonth, this.FormatPanelTimeConfig(PropertyNames.StartDaylightMonth, timeZoneInfo.EndDaylightMonth - 1));
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagDstEndWeek, this.FormatPanelTimeConfig(PropertyNames.StartDaylightWeek, timeZoneInfo.EndDaylightWeek));
        }
        else
        {
            // With daylight saving off, all four rule elements are still written, carrying a
            // localized label, so the element set is the same in both branches.
            string disabledLabel = BraleNix.Config.CultureResources.GetString("DaylightSavingTimeDisabled");
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagDstStartMonth, disabledLabel);
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagDstStartWeek, disabledLabel);
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagDstEndMonth, disabledLabel);
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagDstEndWeek, disabledLabel);
        }
        this.GetXmlWriter().WriteEndElement();

        // The two blocks carry differences of opposite sign. For example, if the panel time is
        // 10:00:00 and the PC's UTC time is 10:00:02, the server block shows +2 s and the PC block
        // shows −2 s.
        WritePanelTime(this.GetXmlWriter(), XmlStringResources.TagPanelTimeServerTime, timeZoneInfo, serverTime, now - serverTime);
        WritePanelTime(this.GetXmlWriter(), XmlStringResources.TagPanelTimePcTime, timeZoneInfo, now, serverTime - now);

        this.GetXmlWriter().WriteEndElement();
    }

    /// <summary>
    /// A null reply writes nothing. Otherwise the three timers and sixteen channel settings are
    /// written inside one Timers element.
    /// </summary>
    private void ProcessEventTimers(PendingRequest e, IMessage message, AtsFaultException ex)
    {
        if (message == null)
        {
            return;
        }

        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagTimers);
        int firstTimer = (int)message.GetProperty(PropertyNames.FirstTimer, 0, typeof(Int32));
        int secondTimer = (int)message.GetProperty(PropertyNames.SecondTimer, 0, typeof(Int32));
        int thirdTimer = (int)message.GetProperty(PropertyNames.ThirdTimer, 0, typeof(Int32));

        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagFirstTimer);
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagValue, firstTimer.ToString());
        // The first two timers are formatted with FormatThreshold and the third with FormatDelay;
        // both divide by 1000.
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagText, FormatThreshold(firstTimer));
        this.GetXmlWriter().WriteEndElement();

        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagSecondTimer);
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagValue, secondTimer.ToString());
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagText, FormatThreshold(secondTimer));
        this.GetXmlWriter().WriteEndElement();

        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagThirdTimer);
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagDelayValue, thirdTimer.ToString());
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagText, FormatDelay(thirdTimer));
        this.GetXmlWriter().WriteEndElement();

        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagEntries);
        // Always exactly 16 channels, numbered 1 to 16. Each property name is built from
        // ChannelFormat with the channel number.
        for (int i = 1; i <= 16; ++i)
        {
            int setting = (int)message.GetProperty(String.Format(PropertyNames.ChannelFormat, i), 0, typeof(Int32));
            this.GetXmlWriter().WriteStartElement(XmlStringResources.TagEntry);
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagIndex, i.ToString());
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagSetting, setting.ToString());
            this.GetXmlWriter().WriteEndElement();
        }
        this.GetXmlWriter().WriteEndElement();

        this.GetXmlWriter().WriteEndElement();
    }

    /// <summary>
    /// The number is turned into text and passed to the configuration's formatter, with the
    /// property name choosing how it is formatted.
    /// </summary>
    private string FormatPanelTimeConfig(string propertyName, int value)
    {
        return this.GetContext().GetConfig().GetValueFormatter().FormatValue(propertyName, value.ToString());
    }

    /// <summary>
    /// Replies that are null or have a different message id (compared by ordinal) are skipped
    /// without writing anything.
    /// </summary>
    private void ProcessEventSensitivity(PendingRequest e, IMessage message, AtsFaultException ex)
    {
        if (message == null || !StringComparer.Ordinal.Equals(MessageNames.SensitivityReply, message.Info.Id))
        {
            return;
        }

        // The threshold and delay are computed once per reply, and each level below is scaled
        // against that threshold.
        int threshold = ProcessEventSensitivityConfig(message);
        int delay = ProcessEventZoneConfig(message);

        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagSensitivity);
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagNumber, e.GetIndex().ToString());

        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagThreshold);
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagValue, threshold.ToString());
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagText, FormatThreshold(threshold));
        this.GetXmlWriter().WriteEndElement();

        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagDelay);
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagDelayValue, delay.ToString());
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagText, FormatDelay(delay));
        this.GetXmlWriter().WriteEndElement();

        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagEntries);
        // The output indexes are 1-based, but each level is read at index i−1, so entry 1 uses
        // property index 0.
        for (int i = 1; i <= message.Count; ++i)
        {
            int level = (int)message.GetProperty(PropertyNames.Level, i - 1, typeof(Int32));
            // Each entry shows its raw level, the scaled threshold both as a number and as text in
            // thousandths, and text settings for threshold and delay from ValueConverter.
            int levelThreshold = ValueConverter.ScaleThreshold(level, threshold);
            this.GetXmlWriter().WriteStartElement(XmlStringResources.TagEntry);
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagIndex, i.ToString());
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagLevel, level.ToString());
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagValue, levelThreshold.ToString());
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagText, FormatThreshold(levelThreshold));
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagSetting, ValueConverter.ThresholdText(level));
            this.GetXmlWriter().WriteElementString(XmlStringResources.TagDelayText, ValueConverter.DelayText(level));
            this.GetXmlWriter().WriteEndElement();
        }
        this.GetXmlWriter().WriteEndElement();

        this.GetXmlWriter().WriteEndElement();
    }

    /// <summary>
    /// Same reply check as ProcessEventSensitivity. Only the threshold is written here, with no
    /// delay or level entries.
    /// </summary>
    private void ProcessEventZoneSetup(PendingRequest e, IMessage message, AtsFaultException ex)
    {
        if (message == null || !StringComparer.Ordinal.Equals(MessageNames.ZoneSetupReply, message.Info.Id))
        {
            return;
        }

        int threshold = ProcessEventSensitivityConfig(message);
        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagZoneSetup);
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagNumber, e.GetIndex().ToString());
        this.GetXmlWriter().WriteStartElement(XmlStringResources.TagThreshold);
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagValue, threshold.ToString());
        this.GetXmlWriter().WriteElementString(XmlStringResources.TagText, FormatThreshold(threshold));
        this.GetXmlWriter().WriteEndElement();
        this.GetXmlWriter().WriteEndElement();
    }

    /// <summary>
    /// Writes a block element for each recorded entry that is flagged, either confirmed against the
    /// reply's bit array or, without a usable reply, as unconfirmed.
    /// </summary>
    private void ProcessEventTempBlock(PendingRequest e, IMessage message, AtsFaultException ex)
    {
        // Runs first so that the flags reflect every entry recorded so far, whether or not the
        // reply is usable.
        bool anyTempBlocked = this.ProcessConfiguration();

        // Without a usable reply, every flagged entry is reported as unconfirmed. If no entry is
        // flagged, nothing is written.
        if (message == null || !StringComparer.Ordinal.Equals(MessageNames.TempBlockReply, message.Info.Id))
        {
            if (anyTempBlocked)
            {
                foreach (ReportEntry entry in entryList.Where(x => x.IsTempBlocked()))
                {
                    this.GetXmlWriter().WriteStartElement(XmlStringResources.TagTempBlockUnconfirmed);
                    this.GetXmlWriter().WriteElementString(XmlStringResources.TagNumber, entry.GetIndex().ToString());
                    this.GetXmlWriter().WriteStartElement(XmlStringResources.TagStatus);
                    this.GetXmlWriter().WriteElementString(XmlStringResources.TagState, XmlStringResources.TagValueBlocked);
                    this.GetXmlWriter().WriteEndElement();
                    this.GetXmlWriter().WriteEndElement();
                }
            }
            return;
        }

        if (anyTempBlocked)
        {
            // The bit array is read only when at least one entry is flagged. If none is, a valid
            // reply produces no output.
            byte[] blockedBits = (byte[])message.GetProperty(PropertyNames.BlockedBits, 0, typeof(byte[]));
            foreach (ReportEntry entry in entryList.Where(x => x.IsTempBlocked()))
            {
                // Each entry has four bytes, starting at offset 2. For example, entry 1 reads byte
                // 2 and entry 3 reads byte 10.
                int addrOffset = 2 + ((entry.GetIndex() - 1) * 4);
                // An entry whose offset lies past the end of the array is skipped. Otherwise it is
                // confirmed only if all the bits of 0x7C are set: 0x7C or 0xFF passes, 0x3C does
                // not.
                if (blockedBits.Length > addrOffset && (blockedBits[addrOffset] & 0x7C) == 0x7C)
                {
                    this.GetXmlWriter().WriteStartElement(XmlStringResources.TagTempBlock);
                    this.GetXmlWriter().WriteElementString(XmlStringResources.TagNumber, entry.GetIndex().ToString());
                    this.GetXmlWriter().WriteStartElement(XmlStringResources.TagStatus);
                    this.GetXmlWriter().WriteElementString(XmlStringResources.TagState, XmlStringResources.TagValueBlocked);
                    this.GetXmlWriter().WriteEndElement();
                    this.GetXmlWriter().WriteEndElement();
                }
            }
        }
    }

    /// <summary>
    /// A failed request writes nothing and calls CancelCommand with its page index.
    /// </summary>
    private void ProcessEventZoneEntry(PendingRequest e, IMessage message, AtsFaultException ex)
    {
        if (message == null)
        {
            this.CancelCommand(e.GetIndex());
            return;
        }

        this.AddEntry(XmlStringResources.TagZone, e.GetIndex(), message);
    }

    /// <summary>
    /// A failed request writes nothing and calls CancelResponse with its page index, not
    /// CancelCommand.
    /// </summary>
    private void ProcessEventDetectorEntry(PendingRequest e, IMessage message, AtsFaultException ex)
    {
        if (message == null)
        {
            this.CancelResponse(e.GetIndex());
            return;
        }

        this.AddEntry(XmlStringResources.TagDetector, e.GetIndex(), message);
    }

    /// <summary>
    /// Writes one entry element and records the index for the temporary block check.
    /// </summary>
    private void AddEntry(string kind, int index, IMessage message)
    {
        // Only a TextReply carries a name. Any other reply leaves the text null, which in turn
        // leaves the entry unflagged in ProcessConfiguration.
        string text = MessageNames.TextReply.Equals(message.Info.Id) ? (string)message.GetProperty(PropertyNames.Text, 0, typeof(string)) : null;
        WriteEntry(this.GetXmlWriter(), kind, index, text);
        // Entries are kept unique by index alone, whatever their kind. If zone 3 is recorded
        // first, detector 3 is still written to the XML but not added to the list.
        if (!entryList.Any(x => x.GetIndex() == index))
        {
            ReportEntry entry = new ReportEntry();
            entry.SetText(text);
            entry.SetKind(kind);
            entry.SetIndex(index);
            entryList.Add(entry);
        }
    }

    /// <summary>
    /// Writes a Number and a Name element inside an element named by title.
    /// </summary>
    private static void WriteEntry(XmlWriter writer, string title, int index, string text)
    {
        writer.WriteStartElement(title);
        writer.WriteElementString(XmlStringResources.TagNumber, index.ToString());
        writer.WriteElementString(XmlStringResources.TagName, text);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes panel time data to writer.
    /// </summary>
    /// <param name="writer">The writer.</param>
    /// <param name="title">The title.</param>
    /// <param name="timeZoneInfo">The time zone info.</param>
    /// <param name="utcTime">The current UTC time to convert.</param>
    /// <param name="timeDifference">Time difference between server and panel times.</param>
    private static void WritePanelTime(XmlWriter writer, string title, AtsTimeZoneInfo timeZoneInfo, DateTime utcTime, TimeSpan timeDifference)
    {
        // Writes one time block: the UTC time in a fixed format, the PC-local time, the time in
        // the panel's zone, and the difference in two forms.
        writer.WriteStartElement(title);
        writer.WriteElementString(XmlStringResources.TagPanelLocalTimeStringUtc, utcTime.ToString(XmlStringResources.StringFormatDateTimeFormat));
        writer.WriteElementString(XmlStringResources.TagPanelLocalTimeStringLocal, utcTime.ToLocalTime().ToString());
        writer.WriteElementString(XmlStringResources.TagPanelLocalTimeStringThisTimeZone, timeZoneInfo.ConvertToLocal(utcTime).ToString());
        // The difference is rounded to whole milliseconds, so 1500.4 ms becomes 1500. It keeps its
        // sign, as in −2000.
        writer.WriteElementString(XmlStringResources.TagPanelTimeDifferenceMillisec, Math.Round(timeDifference.TotalMilliseconds).ToString());
        writer.WriteElementString(XmlStringResources.TagPanelTimeDifferenceTimeString, timeDifference.ToString());
        writer.WriteEndElement();
    }

    /// <summary>
    /// An entry read from the panel
    /// </summary>
    private sealed class ReportEntry
    {
        /// <summary>
        /// Plain holder. The text and index come from AddEntry, and the flag is set only by
        /// ProcessConfiguration.
        /// </summary>
        private string text;
        private int index;
        private string kind;
        /// <summary>
        /// False until ProcessConfiguration finds a leading level below 27.
        /// </summary>
        private bool tempBlocked;

        internal string GetText()
        {
            return this.text;
        }

        internal void SetText(string value)
        {
            this.text = value;
        }

        internal void SetKind(string value)
        {
            this.kind = value;
        }

        internal int GetIndex()
        {
            return this.index;
        }

        internal void SetIndex(int value)
        {
            this.index = value;
        }

        internal bool IsTempBlocked()
        {
            return this.tempBlocked;
        }

        internal void SetTempBlocked(bool value)
        {
            this.tempBlocked = value;
        }
    }
}
