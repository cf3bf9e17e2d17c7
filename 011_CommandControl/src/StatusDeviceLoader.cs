using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using EvteTix.CommandControl;
using EvteTix.Config;
using EvteTix.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Joined from ZENBEZA's StatusConfigReader (035). Reads the options and the per-device status and command lists once, filtered by the current
/// variant and classes in the context.
/// </summary>
internal sealed class StatusDeviceLoader
{
    private readonly ReadOnlyCollection<string> result;
    private readonly List<StatusDeviceData> tmpDevice;

    /// <summary>
    /// Carga la configuración desde el archivo XML de acuerdo al dispositivo lógico.
    /// </summary>
    /// <param name="context">Contexto con la variante actual.</param>
    /// <param name="filename">Nombre del archivo de configuración.</param>
    public StatusDeviceLoader(ILoaderContext context, string filename)
    {
        // Abrimos el archivo XML.
        XmlDocument xmldoc = new XmlDocument();
        // With no resolver, external entities and DTDs referenced by the file are not fetched.
        xmldoc.XmlResolver = null;
        using (LoaderStream stream = new LoaderStream(filename))
        {
            xmldoc.Load(stream);
        }
        XmlNamespaceManager xmlNsMgr = new XmlNamespaceManager(xmldoc.NameTable);
        // Every XPath used in this class relies on this "config" prefix being registered.
        xmlNsMgr.AddNamespace("config", "urn:schemas-zenbeza-com:configuration");
        // Obtenemos las opciones en caso que existan.
        result = GetOptions(context, xmldoc.DocumentElement.SelectNodes("/config:configuration/config:options/config:option", xmlNsMgr));
        // Obtenemos información del dispositivo lógico de la variante actual.
        tmpDevice = GetDeviceStatus(context, xmldoc.DocumentElement.SelectNodes("/config:configuration/config:devices/config:device", xmlNsMgr));
    }

    /// <summary>
    /// Devuelve la configuración del dispositivo lógico.
    /// </summary>
    public List<StatusDeviceData> GetStatusDevices()
    {
        return tmpDevice;
    }

    /// <summary>
    /// Devuelve las opcines que se pueden definir por variante.
    /// </summary>
    public ICollection<string> GetDiagnosticsItems()
    {
        return result;
    }

    #region Fixed
    /// <summary>
    /// Verifica si se cumple la definición de clase.
    /// </summary>
    /// <param name="context">Contexto con la variante actual.</param>
    /// <param name="node">Nodo XML a evaluar.</param>
    /// <returns>Verdadero si la condición se cumple o no existe.</returns>
    private static bool CheckClass(ILoaderContext context, XmlNode node)
    {
        // A leading "!" negates the test. For example, "!X" passes only when class X is not
        // defined.
        XmlNode value = node.SelectSingleNode("config:classes/@value");
        if (value == null)
        {
            return true;
        }
        string temp = value.InnerText;
        if (!temp.StartsWith("!"))
        {
            return context.IsClassDefined(temp);
        }
        return !context.IsClassDefined(temp.Substring(1));
    }

    /// <summary>
    /// Verifica si se cumple la definición del código de variante.
    /// </summary>
    /// <param name="context">Contexto con la variante actual.</param>
    /// <param name="node">Nodo XML a evaluar.</param>
    /// <returns>Verdadero si la condición se cumple o no existe.</returns>
    private static bool CheckVariant(ILoaderContext context, XmlNode node)
    {
        XmlNode value = node.SelectSingleNode("config:codes/@value");
        if (value == null)
        {
            return true;
        }
        // Si no es un número simple, entonces buscamos el valor en el conjunto.
        int v;
        int data = context.GetVariant();
        // A plain number sets a minimum variant. Any other text is read as a set of variants that
        // must contain the current one.
        if (!int.TryParse(value.Value, out v))
        {
            return new ZalvaRel.IntegerIterator(value.Value).Contains(data);
        }
        // Si el código de variante es mayor o igual a lo indicado en la configuración,
        // entonces el código de estado está habilitado.
        return data >= v;
    }

    /// <summary>
    /// Verifica si se cumple la definición de variante o clase.
    /// </summary>
    /// <param name="context">Contexto con la variante actual.</param>
    /// <param name="node">Nodo XML a evaluar.</param>
    /// <returns>Verdadero si la condición se cumple o no existe.</returns>
    private static bool Validate(ILoaderContext context, XmlNode node)
    {
        // A node passes only when both its class condition and its variant condition hold. A
        // missing condition counts as passed.
        return CheckClass(context, node) && CheckVariant(context, node);
    }
    #endregion

    #region ReadOnlyCollection<string>
    /// <summary>
    /// Obtiene la colección con las opciones por variante.
    /// </summary>
    /// <param name="context">Información de contexto.</param>
    /// <param name="nodes">Colección con los nodos representativos de las opciones.</param>
    /// <returns>Colección con los nombres de las cadenas que representan las opciones.</returns>
    private static ReadOnlyCollection<string> GetOptions(ILoaderContext context, XmlNodeList nodes)
    {
        if (nodes == null)
        {
            return new ReadOnlyCollection<string>(new string[] {});
        }
        // The array keeps one slot per option node, in document order. Options that fail
        // validation stay null in their slot.
        string[] done = new string[nodes.Count];
        for (int i = 0; i < done.Length; i++)
        {
            XmlNode node = nodes[i];
            if (Validate(context, node))
            {
                done[i] = node.InnerText;
            }
        }
        return new ReadOnlyCollection<string>(done);
    }
    #endregion

    #region List<StatusDeviceData>
    private static string GetValue(XmlNode node, string name)
    {
        // Returns null when the attribute is missing, so callers can tell an absent attribute from
        // an empty one.
        XmlNode attr = node.Attributes.GetNamedItem(name);
        if (attr == null)
        {
            return null;
        }
        return attr.InnerText;
    }

    private static List<StatusDeviceData> GetDeviceStatus(ILoaderContext context, XmlNodeList nodes)
    {
        const StringComparison comp = StringComparison.InvariantCultureIgnoreCase;
        List<StatusDeviceData> done = new List<StatusDeviceData>();
        foreach (XmlNode node in nodes)
        {
            if (Validate(context, node))
            {
                var data = new StatusDeviceData();
                var temp = GetValue(node, "id");
                // The same id must parse as a name in both enums, ignoring case. Enum.Parse throws
                // otherwise, which fails the whole load.
                data.Id = temp != null ? (int)Enum.Parse(typeof(ATSDevices), temp, true) : 0;
                data.ReportId = temp != null ? (int)Enum.Parse(typeof(DiagnosticReportElement), temp, true) : 0;
                temp = GetValue(node, "name");
                data.Name = temp != null ? CultureResources.GetString(temp) : null;
                data.TableName = GetValue(node, "tableName");
                data.IndexField = GetValue(node, "indexField");
                data.NameField = GetValue(node, "nameField");
                // The counter is shared across all status entries of a device, so the numbering
                // continues through the list.
                int index = 0;
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (Validate(context, childNode))
                    {
                        if (childNode.LocalName.Equals("deviceStatus", comp))
                        {
                            // A second deviceStatus element replaces the list built from an
                            // earlier one.
                            data.DeviceStatusList = new List<StatusData>();
                            foreach (XmlNode option in childNode.ChildNodes)
                            {
                                if (Validate(context, option))
                                {
                                    StatusData tmp = new StatusData();
                                    foreach (XmlNode attribute in option.Attributes)
                                    {
                                        if (attribute.Name.Equals("id", comp))
                                        {
                                            tmp.Id = attribute.InnerText;
                                        }
                                        else if (attribute.Name.Equals("name", comp))
                                        {
                                            ++index;
                                            // Produces a numbered label. For example, the third
                                            // name becomes "3.- " followed by the localized text.
                                            tmp.Name = string.Format(CultureInfo.CurrentCulture, "{0}.-\x0020{1}", index, CultureResources.GetString(attribute.InnerText));
                                        }
                                        else if (attribute.Name.Equals("default", comp))
                                        {
                                            // Only "true", in any case, turns the default on. Any
                                            // other value sets both Default and Show to false.
                                            if (attribute.InnerText.Equals("true", comp))
                                            {
                                                tmp.Default = true;
                                                tmp.Show = true;
                                            }
                                            else
                                            {
                                                tmp.Default = false;
                                                tmp.Show = false;
                                            }
                                        }
                                    }
                                    data.DeviceStatusList.Add(tmp);
                                }
                            }
                        }
                        else if (childNode.LocalName.Equals("deviceCommands", comp))
                        {
                            // A second deviceCommands element replaces the list built from an
                            // earlier one.
                            data.CommandList = new List<IdName>();
                            foreach (XmlNode option in childNode.ChildNodes)
                            {
                                if (Validate(context, option))
                                {
                                    IdName tmp = new IdName();
                                    foreach (XmlNode attribute in option.Attributes)
                                    {
                                        if (attribute.Name.Equals("id", comp))
                                        {
                                            // Convert.ToInt32 throws on text that is not a number,
                                            // which aborts the whole load.
                                            tmp.Id = Convert.ToInt32(attribute.InnerText);
                                        }
                                        else if (attribute.Name.Equals("name", comp))
                                        {
                                            tmp.Name = CultureResources.GetString(attribute.InnerText);
                                        }
                                    }
                                    data.CommandList.Add(tmp);
                                }
                            }
                        }
                    }
                }
                done.Add(data);
            }
        }
        return done;
    }
    #endregion
}
