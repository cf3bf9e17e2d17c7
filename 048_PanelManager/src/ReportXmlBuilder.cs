using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using IXRIREL.Config;
using IXRIREL.Utilities;

/// <summary>
/// Produces an XML output document from the settings held in a panel .sys
/// file, using the column definitions of an embedded resource and the
/// defaults of a localized template document.
/// </summary>
internal sealed class ReportXmlBuilder
{
    /// <summary>
    /// Declares the methods that can be used as value retrievers.
    /// </summary>
    /// <param name="panelVersion">
    /// Represents the version of the panel to which the setting belongs if
    /// it known, or <see langword="null"/> otherwise.
    /// </param>
    /// <param name="column">
    /// The <see cref="XPathNavigator"/> positioned at the column definition
    /// for the setting being retrieved.
    /// </param>
    /// <param name="section">
    /// The <see cref="XPathNavigator"/> positioned at the section element
    /// for the setting being retrieved.
    /// </param>
    /// <param name="setting">
    /// The <see cref="XPathNavigator"/> positioned at the <c>Item</c>
    /// element for the setting being retrieved, or
    /// <see langword="null"/> if no such element exists.
    /// </param>
    /// <returns>
    /// The converted value to be written to the output file, or
    /// <see langword="null"/> if the value of the respective element
    /// should be skipped.
    /// </returns>
    private delegate object FieldResolver(
        PanelVersion panelVersion, XPathNavigator column, XPathNavigator section, XPathNavigator setting);

    /// <summary>
    /// Defines the delegates associated with each column processing
    /// method.
    /// </summary>
    private static readonly IDictionary<string, FieldResolver> ColumnProcessors =
        new Dictionary<string, FieldResolver>
        {
            { StringPool.Resolve(1352063548), ProcessAbsentBeep },
            { StringPool.Resolve(1352063567), ProcessAlignIOType },
            { StringPool.Resolve(1352063568), ProcessAlignDay },
            { StringPool.Resolve(1352063589), ProcessAlignMult },
            { StringPool.Resolve(1352063880), ProcessCountDay },
            { StringPool.Resolve(1352063903), ProcessCountMult },
            { StringPool.Resolve(1352063908), ProcessAlignOpMode },
            { StringPool.Resolve(1352063927), ProcessCountSelDay },
            { StringPool.Resolve(1352063962), ProcessAlignTickUnit },
            { StringPool.Resolve(1352063969), ProcessAlignSelDay },
            { StringPool.Resolve(1352063991), ProcessAlignStatus },
            { StringPool.Resolve(1352063772), ProcessAlarmType },
            { StringPool.Resolve(1352063777), ProcessCalibrateMode },
            { StringPool.Resolve(1352063818), ProcessChannelAuxOffset },
            { StringPool.Resolve(1352063826), ProcessChannelMultAux },
            { StringPool.Resolve(1352063865), ProcessChannelModified },
            { StringPool.Resolve(1352063106), ProcessCountWaitAbsentUnit },
            { StringPool.Resolve(1352063145), ProcessAnalysisEndedAllAbsent },
            { StringPool.Resolve(1352063163), ProcessRangeStart },
            { StringPool.Resolve(1352063168), ProcessPanelMod },
        };

    /// <summary>
    /// Stores the compiled XPath expression used to select column
    /// attributes.
    /// </summary>
    private readonly XPathExpression _columnAttributeExpression;

    /// <summary>
    /// Stores the compiled XPath expression used to select the key column
    /// items of a section.
    /// </summary>
    private readonly XPathExpression _columnItemExpression;

    /// <summary>
    /// Stores the <see cref="XPathDocument"/> for the embedded column
    /// definition resource.
    /// </summary>
    private readonly XPathDocument _xdqDocument;

    /// <summary>
    /// Stores the <see cref="XPathNavigator"/> positioned at the embedded
    /// column definition resource.
    /// </summary>
    private readonly XPathNavigator _xdqNavigator;

    /// <summary>
    /// Stores the resolver that maps prefixes to XML namespaces.
    /// </summary>
    private readonly IXmlNamespaceResolver _namespaceResolver;

    /// <summary>
    /// Stores the <see cref="XPathDocument"/> for the template document.
    /// </summary>
    private readonly XPathDocument _ipfDocument;

    /// <summary>
    /// Stores the <see cref="XPathNavigator"/> positioned at the template
    /// document.
    /// </summary>
    private readonly XPathNavigator _ipfNavigator;

    /// <summary>
    /// Stores the <see cref="XPathDocument"/> for the panel .sys file.
    /// </summary>
    private readonly XPathDocument _sysDocument;

    /// <summary>
    /// Stores the <see cref="XPathNavigator"/> positioned at the panel
    /// .sys file.
    /// </summary>
    private readonly XPathNavigator _sysNavigator;

    /// <summary>
    /// Stores the <see cref="XmlWriter" /> used to write the result.
    /// </summary>
    private readonly XmlWriter _outputWriter;

    /// <summary>
    /// Stores the version of the panel designated to be converted.
    /// </summary>
    private readonly PanelVersion _panelVersion;

    /// <summary>
    /// Stores the database version of the panel as designated in the .sys
    /// file.
    /// </summary>
    private readonly int? _panelDatabaseVersion;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportXmlBuilder"/>
    /// class.
    /// </summary>
    /// <param name="manager">
    /// The template from which the localized template document is opened.
    /// </param>
    /// <param name="xdqSource">
    /// The stream containing the panel .sys file.
    /// </param>
    /// <param name="outputWriter">
    /// An <see cref="XmlWriter"/> object into which the converted XML
    /// output will be written.
    /// </param>
    /// <param name="ipfPath">
    /// The name of the template document, also used to obtain the panel
    /// version. This parameter may be <see langword="null"/>, in which case
    /// the panel version will be pulled from the .sys file.
    /// </param>
    private ReportXmlBuilder(
        TemplateInfo manager, Stream xdqSource, XmlWriter outputWriter, string ipfPath)
    {
        // The column definition is read from an embedded resource named by a pooled string. It is
        // closed right after loading because XPathDocument holds the whole tree in memory.
        using (var xdqXmlReader = new LoaderStream(StringPool.Resolve(1352064934)))
        {
            _xdqDocument = new XPathDocument(xdqXmlReader);
        }

        _xdqNavigator = _xdqDocument.CreateNavigator();
        // The namespace manager must share the definition document's name table for prefixed XPath
        // queries against it to resolve.
        var resolver = new XmlNamespaceManager(_xdqNavigator.NameTable);
        resolver.AddNamespace(StringPool.Resolve(1352064349), StringPool.Resolve(1352064341));
        _namespaceResolver = resolver;

        // A null ipfPath is passed through to OpenLocalizedStream unchanged, so how a null is
        // handled depends on TemplateInfo.
        using (Stream ipfContentsStream = manager.OpenLocalizedStream(ipfPath))
        {
            _ipfDocument = new XPathDocument(ipfContentsStream);
        }

        _ipfNavigator = _ipfDocument.CreateNavigator();
        _sysDocument = new XPathDocument(xdqSource);
        _sysNavigator = _sysDocument.CreateNavigator();
        _outputWriter = outputWriter;

        // A version taken from the template name takes precedence. The .sys file version only
        // fills in when no template name was given.
        if (ipfPath != null)
        {
            _panelVersion = new PanelVersion(ipfPath);
        }

        // Dereferenced without a null check: the definition resource must contain this node or
        // construction fails.
        XPathNavigator ioColumn =
            _xdqNavigator.SelectSingleNode(StringPool.Resolve(1352063643), _namespaceResolver);

        string columnAttributeExpression = string.Format(StringPool.Resolve(1352063688), ioColumn.Value);
        _columnAttributeExpression = XPathExpression.Compile(columnAttributeExpression, _namespaceResolver);

        // Unlike the line above, this formats the navigator itself. For a node, its ToString
        // yields its string value.
        string columnItemExpression = string.Format(StringPool.Resolve(1352063733), ioColumn);
        _columnItemExpression = XPathExpression.Compile(columnItemExpression, _namespaceResolver);

        // The database version is taken only from the .sys file, even when the panel version
        // itself came from the template name. If the .sys file states none, it stays null.
        XPathNavigator panelVersion =
            _sysNavigator.SelectSingleNode(StringPool.Resolve(1352070488));
        if (panelVersion != null)
        {
            var sysVersion = new PanelVersion(panelVersion.Value);
            if (_panelVersion == null)
            {
                _panelVersion = sysVersion;
            }

            if (sysVersion.Database.HasValue)
            {
                _panelDatabaseVersion = sysVersion.Database;
            }
        }
    }

    /// <summary>
    /// Converts the specified .sys file to an XML document written into the
    /// specified <see cref="XmlWriter" />.
    /// </summary>
    /// <param name="manager">
    /// The template from which the localized template document is opened.
    /// </param>
    /// <param name="iniSource">
    /// The stream containing the panel .sys file.
    /// </param>
    /// <param name="values">
    /// A dictionary of fixed values by column name.
    /// </param>
    /// <param name="outputWriter">
    /// The <see cref="XmlWriter" /> into which the XML stream will be
    /// written.
    /// </param>
    /// <param name="panelDatabaseVersion">
    /// The database version written into the output.
    /// </param>
    internal static void WriteReport(TemplateInfo manager, Stream iniSource,
        IDictionary<string, string> values, XmlWriter outputWriter, int panelDatabaseVersion)
    {
        string ipfPath = null;
        // A missing template entry leaves ipfPath null, so the panel version is taken from the
        // .sys file.
        values.TryGetValue(StringPool.Resolve(1352072925), out ipfPath);

        var localConvertor = new ReportXmlBuilder(manager, iniSource, outputWriter, ipfPath);
        localConvertor.Convert(values, panelDatabaseVersion);
    }

    /// <summary>
    /// Gets a string value that uniquely identifies the location of the
    /// specified section by its key column values.
    /// </summary>
    /// <param name="sectionKey">
    /// The key of the section being examined.
    /// </param>
    /// <param name="columnItemExpression">
    /// The key column items of the section.
    /// </param>
    /// <param name="section">
    /// The <see cref="XPathNavigator"/> positioned at the section from which
    /// the key column values are read.
    /// </param>
    /// <returns>
    /// A <see cref="string"/> representing the unique location of the
    /// specified section.
    /// </returns>
    private static string BuildKeySelector(string sectionKey,
        XPathNodeIterator columnItemExpression, XPathNavigator section)
    {
        // Builds an XPath predicate that selects the section with the same key column values. It
        // is applied to the other document to pair .sys and template sections.
        var keySelector = new StringBuilder(StringPool.Resolve(1352063190));
        keySelector.AppendFormat(StringPool.Resolve(1352063220), sectionKey);

        foreach (XPathNavigator columnItemValue in columnItemExpression)
        {
            // A key item missing from the section formats as an empty value, so it can only match
            // sections where that item is empty.
            string itemKey = string.Format(StringPool.Resolve(1352063000), columnItemValue.Value);
            XPathNavigator settingValue = section.SelectSingleNode(itemKey);
            keySelector.AppendFormat(StringPool.Resolve(1352063009), itemKey, settingValue);
        }

        // Closes the predicate opened by the pooled prefix. The prefix and the per-item fragments
        // must keep their brackets balanced.
        keySelector.Append(']');

        return keySelector.ToString();
    }

    /// <summary>
    /// Gets the value of the specified setting or returns the specified
    /// default value.
    /// </summary>
    /// <param name="column">
    /// The <see cref="XPathNavigator"/> positioned at the column definition
    /// for the setting being retrieved.
    /// </param>
    /// <param name="setting">
    /// The <see cref="XPathNavigator"/> positioned at the <c>Item</c>
    /// element for the setting being retrieved, or
    /// <see langword="null"/> if no such element exists.
    /// </param>
    /// <param name="defaultValue">
    /// The default value to be returned if the specified
    /// <paramref name="setting"/> object is <see langword="null"/>.
    /// </param>
    /// <returns>
    /// The value of the setting, <see cref="DBNull.Value"/> if the setting is
    /// an empty element, or the specified <paramref name="defaultValue"/> if
    /// no setting was found to exist.
    /// </returns>
    private static object GetDefaultValue(XPathNavigator column, XPathNavigator setting, string defaultValue)
    {
        // A null setting means the item exists in neither the .sys section nor the template
        // section.
        if (setting == null)
        {
            return defaultValue;
        }

        // DBNull marks an item that is present but empty. AppendValueAttribute writes it as an
        // item with no content, which differs from writing no item at all.
        if (setting.IsEmptyElement)
        {
            return DBNull.Value;
        }

        return setting.Value;
    }

    /// <summary>
    /// Determines whether the key item of the specified section holds the
    /// expected panel type.
    /// </summary>
    /// <param name="section">
    /// The <see cref="XPathNavigator"/> positioned at the section being
    /// examined.
    /// </param>
    /// <returns>
    /// <see langword="true"/> if the section matches; otherwise
    /// <see langword="false"/>.
    /// </returns>
    private static bool IsDL510Panel(XPathNavigator section)
    {
        // This node is dereferenced without a null check, so every section passed here must carry
        // the key item. Otherwise a NullReferenceException is raised.
        XPathNavigator panelTypeDL510 = section.SelectSingleNode(StringPool.Resolve(1352068563));
        return StringPool.Resolve(1352063048).Equals(panelTypeDL510.Value);
    }

    /// <summary>
    /// Shared body of the column processors that gate a value on the panel database version and,
    /// optionally, on the section kind. An absent or empty item yields defaultValue. A null result
    /// from isAccessible or a version below minimumVersion falls back to GetDefaultValue with a
    /// null default.
    /// </summary>
    private static object GetValue(PanelVersion panelVersion, XPathNavigator column, XPathNavigator section,
        XPathNavigator setting, int minimumVersion, Predicate<XPathNavigator> isAccessible, string defaultValue)
    {
        int? panelVersionDatabase = panelVersion?.Database;
        // When the database version is unknown (null), this lifted comparison is false, so an
        // unknown version is treated as new enough and the value is processed.
        if (panelVersionDatabase < minimumVersion)
        {
            return GetDefaultValue(column, setting, null);
        }

        // The predicate receives the section, not the setting. IsDL510Panel reads the section's
        // key item, so here the section must never be null.
        if (isAccessible != null && !isAccessible.Invoke(section))
        {
            return GetDefaultValue(column, setting, null);
        }

        return setting == null ? defaultValue :
            setting.IsEmptyElement ? defaultValue :
            setting.Value;
    }

    /// <summary>
    /// Fallback resolver for columns with no matching processor. It takes the default from the
    /// column definition node when one exists, otherwise null. Null makes AppendValueAttribute
    /// write no item at all.
    /// </summary>
    private static object GetValue(
        PanelVersion panelVersion, XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        XPathNavigator defaultValue = column.SelectSingleNode(StringPool.Resolve(1352063040));
        return GetDefaultValue(column, setting, defaultValue != null ? defaultValue.Value : null);
    }

    private static object ProcessAbsentBeep(PanelVersion panelVersion,
        XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        // Each version check below compares a nullable int. When Database is null, every "<" test
        // is false, so the code falls through to the newest-version branch.
        if (panelVersion?.Database < 11)
        {
            return GetDefaultValue(column, setting, null);
        }

        if (!IsDL510Panel(section))
        {
            return GetDefaultValue(column, setting, null);
        }

        // Databases 11 to 13 substitute a fixed value for a missing or empty setting. From 14
        // onwards that same fixed value is turned back into an empty item, so the two ranges
        // encode "unset" in opposite ways.
        if (panelVersion?.Database < 14)
        {
            return (setting == null || setting.IsEmptyElement) ? StringPool.Resolve(1352072385) : setting.Value;
        }

        if (setting == null || setting.IsEmptyElement)
        {
            return DBNull.Value;
        }

        string settingValueDL510 = setting.Value;
        if (StringPool.Resolve(1352072385).Equals(settingValueDL510))
        {
            return DBNull.Value;
        }

        return settingValueDL510;
    }

    private static object ProcessAlignIOType(
        PanelVersion panelVersion, XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        if (panelVersion?.Database < 14)
        {
            return GetDefaultValue(column, setting, null);
        }

        // Builds a per-key XPath from the section's key item value. The section is expected to
        // have both the key item and a matching entry before the value is mapped.
        XPathNavigator keyIXRIREL = section.SelectSingleNode(StringPool.Resolve(1352068563));
        string xpathHasAlign = string.Format(StringPool.Resolve(1352063071), keyIXRIREL.Value);
        if (section.SelectSingleNode(xpathHasAlign) == null)
        {
            return GetDefaultValue(column, setting, null);
        }

        // Any present value other than the first constant collapses to the second constant, so
        // this column only ever emits one of two fixed strings.
        if (setting == null)
        {
            return StringPool.Resolve(1352063438);
        }

        if (setting.Value == StringPool.Resolve(1352063438))
        {
            return StringPool.Resolve(1352063438);
        }

        return StringPool.Resolve(1352067428);
    }

    private static object ProcessAlignDay(
        PanelVersion panelVersion, XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        return GetValue(panelVersion, column, section, setting, 14, IsDL510Panel, StringPool.Resolve(1352072385));
    }

    private static object ProcessAlignMult(PanelVersion panelVersion,
        XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        return GetValue(panelVersion, column, section, setting, 14, IsDL510Panel, StringPool.Resolve(1352072374));
    }

    private static object ProcessCountDay(
        PanelVersion panelVersion, XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        return GetValue(panelVersion, column, section, setting, 14, IsDL510Panel, StringPool.Resolve(1352063430));
    }

    private static object ProcessCountMult(PanelVersion panelVersion, XPathNavigator column,
        XPathNavigator section, XPathNavigator setting)
    {
        return GetValue(panelVersion, column, section, setting, 14, IsDL510Panel, StringPool.Resolve(1352063430));
    }

    private static object ProcessAlignOpMode(PanelVersion panelVersion, XPathNavigator column, XPathNavigator section,
        XPathNavigator setting)
    {
        // Version 13 introduces the field. Before 14 the stored value passes through unchanged.
        // From 14 an empty value and two legacy codes are normalised to one constant.
        var minPanelVersionIXRIREL = 13;
        if (panelVersion?.Database < minPanelVersionIXRIREL)
        {
            return GetDefaultValue(column, setting, null);
        }

        if (setting == null)
        {
            return StringPool.Resolve(1352063048);
        }

        if (setting.IsEmptyElement)
        {
            return StringPool.Resolve(1352063048);
        }

        minPanelVersionIXRIREL = 14;
        if (panelVersion?.Database < minPanelVersionIXRIREL)
        {
            return setting.Value;
        }

        string opMode = setting.Value;
        // An empty string can only reach this point when the element is non-empty but has empty
        // text, for example whitespace-free child markup. Empty elements are handled above.
        if (opMode == string.Empty
            || opMode == StringPool.Resolve(1352072409)
            || opMode == StringPool.Resolve(1352063442))
        {
            return StringPool.Resolve(1352063048);
        }

        return opMode;
    }

    private static object ProcessCountSelDay(PanelVersion panelVersion,
        XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        // The status item is dereferenced without a null check, so every section reaching this
        // column must contain it.
        string alignStatus = section.SelectSingleNode(StringPool.Resolve(1352063466)).Value;
        if (alignStatus == StringPool.Resolve(1352067428)
            || alignStatus == StringPool.Resolve(1352063438)
            || alignStatus == StringPool.Resolve(1352063240)
            || alignStatus == StringPool.Resolve(1352063232)
            || alignStatus == StringPool.Resolve(1352063256)
            || alignStatus == StringPool.Resolve(1352063249)
            || alignStatus == StringPool.Resolve(1352063274)
            || alignStatus == StringPool.Resolve(1352063267)
            || alignStatus == StringPool.Resolve(1352063292)
            || alignStatus == StringPool.Resolve(1352063285)
            || alignStatus == StringPool.Resolve(1352063310))
        {
            return StringPool.Resolve(1352063430);
        }

        return GetDefaultValue(column, setting, StringPool.Resolve(1352072374));
    }

    private static object ProcessAlignTickUnit(
        PanelVersion panelVersion, XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        int minimumIXRIREL = 15;
        if (panelVersion?.Database < minimumIXRIREL)
        {
            return GetDefaultValue(column, setting, null);
        }

        if (setting == null)
        {
            return StringPool.Resolve(1352063303);
        }

        if (setting.IsEmptyElement)
        {
            return StringPool.Resolve(1352063303);
        }

        minimumIXRIREL = 19;
        if (panelVersion?.Database < minimumIXRIREL)
        {
            return setting.Value;
        }

        // int.Parse throws on non-numeric text, unlike ProcessAlignStatus, which uses TryParse.
        // Any value stored at version 19 or later must be an integer.
        int convertedValue = int.Parse(setting.Value);

        // Rounds to the nearest multiple of 60, with an exact half rounding down. For example, 90
        // → remainder 30 → 60; 91 → remainder 31 → 120; 150 → 120. For negative input the C#
        // remainder is negative, so -70 becomes -60.
        int remainder = convertedValue % 60;
        convertedValue -= remainder;

        if (remainder > 30)
        {
            convertedValue += 60;
        }

        return convertedValue.ToString();
    }

    private static object ProcessAlignSelDay(PanelVersion panelVersion,
        XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        int panelVersionMin = 12;
        if (panelVersion?.Database < panelVersionMin)
        {
            return GetDefaultValue(column, setting, null);
        }

        // The status item is read without a null check.
        if (section.SelectSingleNode(StringPool.Resolve(1352063466)).Value == StringPool.Resolve(1352063313))
        {
            return StringPool.Resolve(1352063430);
        }

        return GetDefaultValue(column, setting, null);
    }

    private static object ProcessAlignStatus(
        PanelVersion panelVersion, XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        int panelVersionMin = 16;
        if (panelVersion?.Database < panelVersionMin)
        {
            return GetDefaultValue(column, setting, null);
        }

        if (setting == null)
        {
            return StringPool.Resolve(1352063338);
        }

        if (setting.IsEmptyElement)
        {
            return StringPool.Resolve(1352063338);
        }

        string settingValue = setting.Value;

        int settingValueInt = 0;
        // Non-numeric, zero and negative values all map to the same fixed constant.
        if (!int.TryParse(settingValue, out settingValueInt))
        {
            return StringPool.Resolve(1352063338);
        }

        if (settingValueInt <= 0)
        {
            return StringPool.Resolve(1352063338);
        }

        return settingValue;
    }

    private static object ProcessAlarmType(PanelVersion panelVersion, XPathNavigator column,
        XPathNavigator section, XPathNavigator setting)
    {
        int panelVersionMin = 26;
        if (panelVersion?.Database < panelVersionMin)
        {
            return GetDefaultValue(column, setting, null);
        }

        if (setting == null)
        {
            return StringPool.Resolve(1352072409);
        }

        if (setting.IsEmptyElement)
        {
            return StringPool.Resolve(1352072409);
        }

        string settingValue = setting.Value;

        int valueTest = 0;
        // Non-numeric and zero values both map to the fixed constant. Negative values pass through
        // unchanged, unlike ProcessAlignStatus.
        if (!int.TryParse(settingValue, out valueTest))
        {
            return StringPool.Resolve(1352072409);
        }

        if (valueTest == 0)
        {
            return StringPool.Resolve(1352072409);
        }

        return settingValue;
    }

    private static object ProcessCalibrateMode(PanelVersion panelVersion, XPathNavigator column,
        XPathNavigator section, XPathNavigator setting)
    {
        int panelVersionMin = 16;
        if (panelVersion?.Database < panelVersionMin)
        {
            return GetDefaultValue(column, setting, null);
        }

        if (setting == null)
        {
            return StringPool.Resolve(1352063331);
        }

        if (setting.IsEmptyElement)
        {
            return StringPool.Resolve(1352063331);
        }

        return setting.Value;
    }

    private static object ProcessChannelAuxOffset(PanelVersion panelVersion,
        XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        int panelVersionMin = 16;
        if (panelVersion?.Database < panelVersionMin)
        {
            return GetDefaultValue(column, setting, null);
        }

        if (setting == null)
        {
            return StringPool.Resolve(1352072385);
        }

        if (setting.IsEmptyElement)
        {
            return StringPool.Resolve(1352072385);
        }

        return setting.Value;
    }

    private static object ProcessChannelMultAux(
        PanelVersion panelVersion, XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        int panelVersionMin = 20;
        if (panelVersion?.Database < panelVersionMin)
        {
            return GetDefaultValue(column, setting, null);
        }

        // When both the companion item and the channel key are present, the result is derived from
        // whether they match and the stored setting is ignored. ValueAsInt throws if either holds
        // non-integer text.
        XPathNavigator settingValue2 = section.SelectSingleNode(StringPool.Resolve(1352063357));
        XPathNavigator settingChannel = section.SelectSingleNode(StringPool.Resolve(1352068563));
        if (settingValue2 != null && !settingValue2.IsEmptyElement
            && settingChannel != null && !settingChannel.IsEmptyElement)
        {
            if (settingValue2.ValueAsInt != settingChannel.ValueAsInt)
            {
                return StringPool.Resolve(1352072385);
            }

            return StringPool.Resolve(1352072409);
        }

        if (setting != null && !setting.IsEmptyElement)
        {
            return setting.Value;
        }

        return StringPool.Resolve(1352072385);
    }

    private static object ProcessChannelModified(PanelVersion panelVersion,
        XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        int panelVersionMin = 20;
        if (panelVersion?.Database < panelVersionMin)
        {
            return GetDefaultValue(column, setting, null);
        }

        // A present companion value overrides the stored setting: a value ≤ 0 maps to one
        // constant, anything positive to the other.
        XPathNavigator settingValue = section.SelectSingleNode(StringPool.Resolve(1352062614));
        if (settingValue != null && !settingValue.IsEmptyElement)
        {
            if (settingValue.ValueAsInt <= 0)
            {
                return StringPool.Resolve(1352072385);
            }

            return StringPool.Resolve(1352072409);
        }

        if (setting != null && !setting.IsEmptyElement)
        {
            return setting.Value;
        }

        return StringPool.Resolve(1352072385);
    }

    private static object ProcessCountWaitAbsentUnit(PanelVersion panelVersion,
        XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        int panelVersionMin = 20;
        if (panelVersion?.Database < panelVersionMin)
        {
            return GetDefaultValue(column, setting, null);
        }

        if (setting == null)
        {
            return StringPool.Resolve(1352072385);
        }

        if (setting.IsEmptyElement)
        {
            return StringPool.Resolve(1352072385);
        }

        // The version of the alignment data is looked up in a primary item, with a fallback item.
        // If neither is usable the column reverts to its fixed default.
        XPathNavigator settingAlignWaitAbsentUnit = section.SelectSingleNode(StringPool.Resolve(1352062666));
        if (settingAlignWaitAbsentUnit == null || settingAlignWaitAbsentUnit.IsEmptyElement)
        {
            settingAlignWaitAbsentUnit = section.SelectSingleNode(StringPool.Resolve(1352062712));
            if (settingAlignWaitAbsentUnit == null || settingAlignWaitAbsentUnit.IsEmptyElement)
            {
                return StringPool.Resolve(1352072385);
            }
        }

        // Alignment data newer than 19 keeps the stored bits as they are. Older data has its flag
        // bits widened below.
        if (settingAlignWaitAbsentUnit.ValueAsInt > 19)
        {
            return setting.Value;
        }

        int absentUnit = setting.ValueAsInt;
        // If bit 22 (0x400000) is set, bits 23–30 (0x7F800000) are also set. For example, 0x400000
        // becomes 0x7FC00000 = 2143289344. Bit 31 is not touched, so the result stays
        // non-negative.
        if ((absentUnit & 4194304) != 0)
        {
            absentUnit |= 2139095040;
        }

        return absentUnit.ToString();
    }

    private static object ProcessAnalysisEndedAllAbsent(PanelVersion panelVersion,
        XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        int panelVersionMin = 23;
        if (panelVersion?.Database < panelVersionMin)
        {
            // Returning null, rather than a default, means no item is written at all for older
            // databases.
            return null;
        }

        XPathNavigator keyType = section.SelectSingleNode(StringPool.Resolve(1352068563));
        // Non-matching section kinds get an explicitly empty item. Matching ones take the primary
        // item, or else the fallback item, which is read without a null check.
        if (!StringComparer.Ordinal.Equals(StringPool.Resolve(1352072409), keyType.Value))
        {
            return DBNull.Value;
        }

        XPathNavigator settingEndedAllAbsent = section.SelectSingleNode(StringPool.Resolve(1352062506));
        string value = (settingEndedAllAbsent != null) ? settingEndedAllAbsent.Value : null;
        if (string.IsNullOrEmpty(value))
        {
            value = section.SelectSingleNode(StringPool.Resolve(1352062538)).Value;
        }

        return value;
    }

    private static object ProcessRangeStart(PanelVersion panelVersion,
        XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        int panelVersionMin = 25;
        if (panelVersion?.Database < panelVersionMin)
        {
            // No item is written below version 25.
            return null;
        }

        // A stored value wins. Otherwise the value is derived from the sampling rate. Note that
        // the boxed ints 0 and 30 are written via ToString as "0" and "30".
        if (setting != null && !setting.IsEmptyElement)
        {
            return setting.Value;
        }

        XPathNavigator settingSamplingRate = section.SelectSingleNode(StringPool.Resolve(1352062568));
        string samplingRate = settingSamplingRate != null ? settingSamplingRate.Value : null;
        // A missing sampling-rate item gives 0, while an unknown rate gives the first constant.
        // The two cases are not the same output.
        if (samplingRate == null)
        {
            return 0;
        }

        if (samplingRate == StringPool.Resolve(1352072385) || samplingRate == StringPool.Resolve(1352063430))
        {
            return StringPool.Resolve(1352072385);
        }

        if (samplingRate == StringPool.Resolve(1352072409) || samplingRate == StringPool.Resolve(1352072374))
        {
            return 30;
        }

        return StringPool.Resolve(1352072385);
    }

    private static object ProcessPanelMod(PanelVersion panelVersion,
        XPathNavigator column, XPathNavigator section, XPathNavigator setting)
    {
        int panelVersionMin = 26;
        if (panelVersion?.Database < panelVersionMin)
        {
            return GetDefaultValue(column, setting, null);
        }

        string flags = null;
        if (setting != null && !setting.IsEmptyElement)
        {
            flags = setting.Value;
        }

        XPathNavigator settingValueAlign = section.SelectSingleNode(StringPool.Resolve(1352062666));
        if (settingValueAlign == null || settingValueAlign.IsEmptyElement)
        {
            settingValueAlign = section.SelectSingleNode(StringPool.Resolve(1352062712));
        }

        // Stored flags are kept only when the alignment data version is at least 26 and the flags
        // are non-empty. Otherwise they are rebuilt from the mode item. ValueAsInt throws on
        // non-integer text.
        if (settingValueAlign != null && settingValueAlign.ValueAsInt >= 26 && !string.IsNullOrEmpty(flags))
        {
            return flags;
        }

        XPathNavigator settingMode = section.SelectSingleNode(StringPool.Resolve(1352062859));

        // A missing mode item yields null, which matches neither constant and so falls to the last
        // default.
        string mode = settingMode?.Value;
        if (mode == StringPool.Resolve(1352072385))
        {
            return StringPool.Resolve(1352072385);
        }

        if (mode == StringPool.Resolve(1352062894))
        {
            return StringPool.Resolve(1352063442);
        }

        return StringPool.Resolve(1352072409);
    }

    /// <summary>
    /// Writes the root element of the output and processes every group of
    /// the column definitions in turn.
    /// </summary>
    /// <param name="values">
    /// A dictionary of fixed values by column name.
    /// </param>
    /// <param name="panelDatabaseVersion">
    /// The database version written into the root element.
    /// </param>
    private void Convert(IDictionary<string, string> values, int panelDatabaseVersion)
    {
        // The root attribute carries the caller's database version. Version filtering below uses
        // the version read from the .sys file.
        _outputWriter.WriteStartElement(StringPool.Resolve(1352062887));
        _outputWriter.WriteStartAttribute(StringPool.Resolve(1352062924));
        _outputWriter.WriteValue(panelDatabaseVersion);
        _outputWriter.WriteEndAttribute();

        // The mapping group is written first, so fixed values from the dictionary appear before
        // all other groups.
        PopulateMappings(
            _xdqNavigator.SelectSingleNode(StringPool.Resolve(1352062940), _namespaceResolver), values);

        foreach (XPathNavigator settingsGroup in
            _xdqNavigator.Select(StringPool.Resolve(1352062963), _namespaceResolver))
        {
            // Every group must have this node; it is read without a null check.
            string key = settingsGroup.SelectSingleNode(StringPool.Resolve(1352063040)).Value;
            // Special groups are dispatched before the version gate, so they are never replaced by
            // template-only output.
            if (StringComparer.Ordinal.Equals(key, StringPool.Resolve(1352062764)))
            {
                ProcessSpecialGroup(settingsGroup);
                continue;
            }

            XPathNavigator enabled = settingsGroup.SelectSingleNode(StringPool.Resolve(1352062777));
            if (enabled != null)
            {
                // int.Parse throws if the definition holds non-numeric version text.
                int fieldValue = int.Parse(enabled.Value);
                // A group newer than the .sys database is emitted from the template alone. When
                // the .sys version is unknown, the lifted comparison is false and the group is
                // processed normally.
                if (fieldValue > _panelDatabaseVersion)
                {
                    ProcessUnusedSubGroup(settingsGroup);
                    continue;
                }
            }

            // Groups whose key matches neither constant are silently skipped.
            if (key == StringPool.Resolve(1352062772))
            {
                ProcessSysSections(settingsGroup);
                continue;
            }

            if (key == StringPool.Resolve(1352062799))
            {
                ProcessTemplateSections(settingsGroup);
            }
        }

        _outputWriter.WriteEndElement();
    }

    /// <summary>
    /// Dispatches a special group to the handler matching its key.
    /// </summary>
    /// <param name="settingsGroup">
    /// A <see cref="XPathNavigator"/> representing the group needing processing.
    /// </param>
    private void ProcessSpecialGroup(XPathNavigator settingsGroup)
    {
        string keyVal = settingsGroup.SelectSingleNode(StringPool.Resolve(1352062813)).Value;

        if (keyVal == StringPool.Resolve(1352062825))
        {
            ProcessFixedSections(settingsGroup);
        }
        else if (keyVal == StringPool.Resolve(1352062847))
        {
            ProcessLinkedSections(settingsGroup);
        }
    }

    /// <summary>
    /// Writes a <c>SUBGROUP</c> element into the output file with the Key attribute set to the specified value.
    /// </summary>
    /// <param name="key">
    /// The value to be written into the <c>Key</c> attribute of the new <c>SUBGROUP</c> element.
    /// </param>
    private void AppendSubGroup(string key)
    {
        _outputWriter.WriteStartElement(StringPool.Resolve(1352065821));
        _outputWriter.WriteStartAttribute(StringPool.Resolve(1352065834));
        _outputWriter.WriteValue(key);
        _outputWriter.WriteEndAttribute();
    }

    /// <summary>
    /// Closes the subgroup element opened last.
    /// </summary>
    private void EndSubGroup()
    {
        _outputWriter.WriteEndElement();
    }

    /// <summary>
    /// Writes a setting item into the the output file.
    /// </summary>
    /// <param name="key">
    /// The value to be written into the <c>Key</c> attribute of the setting item.
    /// </param>
    /// <param name="value">
    /// The value to be written into as the content of the setting item. If <see langword="null"/> then no
    /// content will be written.
    /// </param>
    private void AppendSettingItem(string key, string value)
    {
        _outputWriter.WriteStartElement(StringPool.Resolve(1352062099));
        _outputWriter.WriteStartAttribute(StringPool.Resolve(1352065834));
        _outputWriter.WriteValue(key);
        _outputWriter.WriteEndAttribute();

        // Passing null writes an empty element with only the Key attribute. Callers use this to
        // represent DBNull.
        if (value != null)
        {
            _outputWriter.WriteValue(value);
        }

        _outputWriter.WriteEndElement();
    }

    /// <summary>
    /// Writes one subgroup for each matching .sys file section, taking fixed
    /// values from the specified dictionary where present.
    /// </summary>
    /// <param name="settingsGroup">
    /// The group definition to process.
    /// </param>
    /// <param name="values">
    /// A dictionary of fixed values by column name.
    /// </param>
    private void PopulateMappings(XPathNavigator settingsGroup, IDictionary<string, string> values)
    {
        string key = settingsGroup.SelectSingleNode(StringPool.Resolve(1352062813)).Value;
        XPathNodeIterator columnAttributes = settingsGroup.Select(_columnAttributeExpression);
        string sectionPath = string.Format(StringPool.Resolve(1352064786), key);
        // Only the first template section with this key supplies defaults, even when the .sys file
        // has several sections.
        XPathNavigator templateSection = _ipfNavigator.SelectSingleNode(sectionPath);

        foreach (XPathNavigator section in _sysNavigator.Select(sectionPath))
        {
            AppendSubGroup(key);
            // The same iterator is reused for every section. XPathNodeIterator is re-enumerated
            // through a fresh clone by foreach, which is why this works.
            foreach (XPathNavigator column in columnAttributes)
            {
                string columnName = column.Value;
                string mappedValue;
                if (values.TryGetValue(columnName, out mappedValue))
                {
                    AppendSettingItem(columnName, mappedValue);
                }
                else
                {
                    AppendValueAttribute(column, section, templateSection);
                }
            }

            EndSubGroup();
        }
    }

    /// <summary>
    /// Writes the template sections of a group that the panel version does
    /// not support yet.
    /// </summary>
    /// <param name="settingsGroup">
    /// The group definition to process.
    /// </param>
    private void ProcessUnusedSubGroup(XPathNavigator settingsGroup)
    {
        string key = settingsGroup.SelectSingleNode(StringPool.Resolve(1352062813)).Value;
        XPathNodeIterator columnAttributes = settingsGroup.Select(_columnAttributeExpression);
        string sectionPath = string.Format(StringPool.Resolve(1352064786), key);

        foreach (XPathNavigator templateSection in _ipfNavigator.Select(sectionPath))
        {
            AppendSubGroup(key);
            AppendValueAttributes(columnAttributes, null, templateSection);
            EndSubGroup();
        }
    }

    /// <summary>
    /// Writes one subgroup for each .sys file section of a group, using the
    /// template section with the same key column values for defaults.
    /// </summary>
    /// <param name="settingsGroup">
    /// The group definition to process.
    /// </param>
    private void ProcessSysSections(XPathNavigator settingsGroup)
    {
        string key = settingsGroup.SelectSingleNode(StringPool.Resolve(1352062813)).Value;
        XPathNodeIterator columnAttributes = settingsGroup.Select(_columnAttributeExpression);
        XPathNodeIterator columnItems = settingsGroup.Select(_columnItemExpression);
        string sectionPath = string.Format(StringPool.Resolve(1352064786), key);

        // Only .sys sections are emitted. Template sections without a .sys counterpart are not
        // written for this group kind.
        foreach (XPathNavigator section in _sysNavigator.Select(sectionPath))
        {
            AppendSubGroup(key);
            string keySelector = BuildKeySelector(key, columnItems, section);
            // If no template section matches, templateSection is null and missing items fall back
            // to the column processor's own defaults.
            XPathNavigator templateSection = _ipfNavigator.SelectSingleNode(keySelector);
            AppendValueAttributes(columnAttributes, section, templateSection);
            EndSubGroup();
        }
    }

    /// <summary>
    /// Writes one subgroup for each template section of a group, taking the
    /// values from the .sys file section with the same key column values
    /// where one exists.
    /// </summary>
    /// <param name="settingsGroup">
    /// The group definition to process.
    /// </param>
    private void ProcessTemplateSections(XPathNavigator settingsGroup)
    {
        string key = settingsGroup.SelectSingleNode(StringPool.Resolve(1352062813)).Value;
        XPathNodeIterator columnAttributes = settingsGroup.Select(_columnAttributeExpression);
        XPathNodeIterator columnItems = settingsGroup.Select(_columnItemExpression);
        string sectionPath = string.Format(StringPool.Resolve(1352064786), key);

        foreach (XPathNavigator templateSection in _ipfNavigator.Select(sectionPath))
        {
            AppendSubGroup(key);
            string keySelector = BuildKeySelector(key, columnItems, templateSection);
            XPathNavigator section = _sysNavigator.SelectSingleNode(keySelector);
            if (section != null)
            {
                AppendValueAttributes(columnAttributes, section, templateSection);
            }
            else
            {
                AppendValueAttributes(columnAttributes, null, templateSection);
            }

            EndSubGroup();
        }
    }

    /// <summary>
    /// Writes the sections of a group found at fixed locations, first in the
    /// template and then in the .sys file.
    /// </summary>
    /// <param name="settingsGroup">
    /// The group definition to process.
    /// </param>
    private void ProcessFixedSections(XPathNavigator settingsGroup)
    {
        string key = settingsGroup.SelectSingleNode(StringPool.Resolve(1352062813)).Value;
        XPathNodeIterator columnAttributes = settingsGroup.Select(_columnAttributeExpression);

        // Template sections come first, then .sys sections. Both are passed as the template
        // argument so their values are read as defaults with no version gating of section.
        foreach (XPathNavigator templateSection in _ipfNavigator.Select(StringPool.Resolve(1352062127)))
        {
            AppendSubGroup(key);
            AppendValueAttributes(columnAttributes, null, templateSection);
            EndSubGroup();
        }

        foreach (XPathNavigator section in _sysNavigator.Select(StringPool.Resolve(1352061966)))
        {
            AppendSubGroup(key);
            AppendValueAttributes(columnAttributes, null, section);
            EndSubGroup();
        }
    }

    /// <summary>
    /// Writes the template sections of a group together with the entries
    /// linked to each of them, read from the .sys file for sections found
    /// there and from the template otherwise.
    /// </summary>
    /// <param name="settingsGroup">
    /// The group definition to process.
    /// </param>
    private void ProcessLinkedSections(XPathNavigator settingsGroup)
    {
        string key = settingsGroup.SelectSingleNode(StringPool.Resolve(1352062813)).Value;
        XPathNodeIterator columnAttributes = settingsGroup.Select(_columnAttributeExpression);
        XPathNodeIterator columnItems = settingsGroup.Select(_columnItemExpression);
        string sectionPath = string.Format(StringPool.Resolve(1352064786), key);
        XPathNodeIterator templateSections = _ipfNavigator.Select(sectionPath);

        // Ids are collected during the first pass so that all section subgroups are written before
        // any link subgroups.
        var templateOnlyIds = new List<string>();
        var matchedIds = new List<string>();

        foreach (XPathNavigator templateSection in templateSections)
        {
            AppendSubGroup(key);
            string keySelector = BuildKeySelector(key, columnItems, templateSection);
            XPathNavigator section = _sysNavigator.SelectSingleNode(keySelector);
            if (section != null)
            {
                AppendValueAttributes(columnAttributes, section, templateSection);
                // The template section's key item is dereferenced without a null check.
                matchedIds.Add(templateSection.SelectSingleNode(StringPool.Resolve(1352068563)).Value);
            }
            else
            {
                AppendValueAttributes(columnAttributes, null, templateSection);
                templateOnlyIds.Add(templateSection.SelectSingleNode(StringPool.Resolve(1352068563)).Value);
            }

            EndSubGroup();
        }

        foreach (string id in matchedIds)
        {
            string linkPath = string.Format(StringPool.Resolve(1352062062), id);
            foreach (XPathNavigator link in _sysNavigator.Select(linkPath))
            {
                AppendLink(StringPool.Resolve(1352062080), id, link.Value);
            }
        }

        foreach (string id in templateOnlyIds)
        {
            string linkPath = string.Format(StringPool.Resolve(1352062062), id);
            foreach (XPathNavigator link in _ipfNavigator.Select(linkPath))
            {
                AppendLink(StringPool.Resolve(1352062080), id, link.Value);
            }
        }

        // The second link set exists only from database 28 onwards. A null panel version Database
        // skips it, because the lifted ">=" comparison is false.
        if (_panelVersion?.Database >= 28)
        {
            foreach (string id in templateOnlyIds)
            {
                string linkPath = string.Format(StringPool.Resolve(1352062433), id);
                foreach (XPathNavigator link in _ipfNavigator.Select(linkPath))
                {
                    AppendLink(StringPool.Resolve(1352062301), id, link.Value);
                }
            }

            // .sys files older than 28 store these links under the older group name, so they are
            // read from there but written under the new key. If the .sys version is unknown, the
            // comparison is false and the new name is used.
            string linkGroup = _panelDatabaseVersion < 28
                ? StringPool.Resolve(1352062080)
                : StringPool.Resolve(1352062301);

            foreach (string id in matchedIds)
            {
                string linkPath = string.Format(StringPool.Resolve(1352062305), id, linkGroup);
                foreach (XPathNavigator link in _sysNavigator.Select(linkPath))
                {
                    AppendLink(StringPool.Resolve(1352062301), id, link.Value);
                }
            }
        }
    }

    /// <summary>
    /// Writes a subgroup holding a single link between a section and a value.
    /// </summary>
    /// <param name="groupKey">
    /// The key of the subgroup.
    /// </param>
    /// <param name="id">
    /// The identifier of the linked section.
    /// </param>
    /// <param name="value">
    /// The linked value.
    /// </param>
    private void AppendLink(string groupKey, string id, string value)
    {
        AppendSubGroup(groupKey);
        AppendSettingItem(StringPool.Resolve(1352062425), id);
        AppendSettingItem(StringPool.Resolve(1352062421), value);
        EndSubGroup();
    }

    /// <summary>
    /// Writes a setting item for each of the specified column attributes.
    /// </summary>
    /// <param name="columnAttributes">
    /// The column attributes to write.
    /// </param>
    /// <param name="section">
    /// The .sys file section holding the values, or <see langword="null"/>.
    /// </param>
    /// <param name="templateSection">
    /// The template section holding the defaults, or <see langword="null"/>.
    /// </param>
    private void AppendValueAttributes(XPathNodeIterator columnAttributes, XPathNavigator section,
        XPathNavigator templateSection)
    {
        foreach (XPathNavigator column in columnAttributes)
        {
            AppendValueAttribute(column, section, templateSection);
        }
    }

    /// <summary>
    /// Determines the value of the specified column attribute by its column
    /// processor and writes it as a setting item into the output.
    /// </summary>
    /// <param name="column">
    /// The column attribute being processed.
    /// </param>
    /// <param name="section">
    /// The .sys file section holding the values, or <see langword="null"/>.
    /// </param>
    /// <param name="templateSection">
    /// The template section holding the defaults, or <see langword="null"/>.
    /// </param>
    private void AppendValueAttribute(XPathNavigator column, XPathNavigator section, XPathNavigator templateSection)
    {
        // The processor sees the .sys section when there is one, even if the version gate below
        // nulls out section for item lookup.
        XPathNavigator processorSection = section ?? templateSection;
        string attributeValue = column.Value;

        XPathNavigator enabled = column.SelectSingleNode(StringPool.Resolve(1352062777));
        if (enabled != null)
        {
            int fieldValue = int.Parse(enabled.Value);
            // A column newer than the .sys database ignores the .sys value and reads the template
            // item instead. An unknown version never triggers this.
            if (fieldValue > _panelDatabaseVersion)
            {
                section = null;
            }
        }

        string itemKey = string.Format(StringPool.Resolve(1352063000), attributeValue);
        XPathNavigator setting = section != null ? section.SelectSingleNode(itemKey) : null;
        // A missing .sys item falls back to the template item, so processors cannot tell which
        // document a setting came from.
        if (setting == null && templateSection != null)
        {
            setting = templateSection.SelectSingleNode(itemKey);
        }

        // Lookup the column processor for the column attribute we are going to process and invoke it.
        XPathNavigator processorNode = column.SelectSingleNode(StringPool.Resolve(1352063040));
        string processorName = processorNode != null ? processorNode.Value : null;
        FieldResolver processor = null;
        // Columns with no processor name, or with a name not in the table, use the plain
        // default-from-definition resolver.
        if (processorName == null || !ColumnProcessors.TryGetValue(processorName, out processor))
        {
            processor = GetValue;
        }

        object value = processor(_panelVersion, column, processorSection, setting);
        // A null result writes nothing. DBNull writes an empty item. Any other value is written
        // via ToString.
        if (value != null)
        {
            if (value == DBNull.Value)
            {
                AppendSettingItem(attributeValue, null);
                return;
            }

            AppendSettingItem(attributeValue, value.ToString());
        }
    }
}
