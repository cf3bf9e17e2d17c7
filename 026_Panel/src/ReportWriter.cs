using System.Collections.Generic;
using System.Xml;

using Classic.Config;
using Classic.Panel.Diagnostics;


/// <summary>
/// Запись описания плагина
/// </summary>
internal sealed class ReportWriter
{
    #region Свойства

    /// <summary>
    /// Коллекция секций описания плагина 
    /// </summary>
    internal List<DiagnosticsSectionWriter> Sections;

    /// <summary>
    /// Каталог меток
    /// </summary>
    internal LabelCatalog settings;

    /// <summary>
    /// Подсистема диагностики
    /// </summary>
    private readonly DiagnosticsEngine _diagnostics;

    #endregion

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="diagnostics">Подсистема диагностики</param>
    public ReportWriter(DiagnosticsEngine diagnostics)
    {
        this._diagnostics = diagnostics;
        this.Sections = new List<DiagnosticsSectionWriter>();
        this.settings = new LabelCatalog();
        // читаем правила плагина
        var doc = new XmlDocument();
        // Rules are loaded once, in the constructor. A missing or malformed resource makes
        // construction throw.
        doc.Load( new LoaderStream( "spr318.spd" ) );
        var nodes = doc.SelectNodes("SPD/checks/SPR");
        foreach (XmlNode node in nodes)
        {
            var spec = new DiagnosticsSectionWriter(this._diagnostics, node);
            this.Sections.Add(spec);
        }
    }

    /// <summary>
    /// Пишет описание плагина в поток
    /// </summary>
    /// <param name="writer">Писатель в поток</param>
    /// <param name="deviceCommand">Команда к базе данных</param>
    /// <param name="panelId">id подключения</param>
    public void WriteReport(System.Xml.XmlWriter writer, System.Data.IDbCommand deviceCommand, int panelId)
    {
        // PrepareData leaves EntirePluginXml and PluginDescription open. The two WriteEndElement
        // calls below close them, so they must stay paired.
        PrepareData(writer);

        // Описание плагина
        foreach (var spec in this.Sections)
        {
            spec.WriteSection(writer, deviceCommand, panelId, this.settings);
        }

       writer.WriteEndElement();// PluginDescription
       writer.WriteEndElement();// EntirePluginXml
    }
    /// <summary>
    /// Пишет заголовок с параметрами ОС
    /// </summary>
    /// <param name="writer">Писатель в поток</param>
    private void PrepareData(System.Xml.XmlWriter writer )
    {
        writer.WriteStartElement("EntirePluginXml");
        // The OS header is two elements with the same name, written in order, both inside os.
        writer.WriteAttributeString("CrdsVersion", "1.1");

        writer.WriteStartElement("specificatorOS");

        writer.WriteStartElement("os");

        writer.WriteStartElement(StringResolver.ResolveString(-296954089));
        writer.WriteValue(ResourceStrings.GetLocalizedText21());
        writer.WriteEndElement();

        writer.WriteStartElement(StringResolver.ResolveString(-296954089));
        writer.WriteValue(ResourceStrings.GetLocalizedText19());
        writer.WriteEndElement();

        writer.WriteEndElement(); //  os

        writer.WriteEndElement(); //specificatorOS

        writer.WriteStartElement("PluginDescription");
    }
}
