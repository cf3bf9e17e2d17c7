using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using IXRIREL.Config;
using IXRIREL.Utilities;

namespace IXRIREL.CommandControl
{
    /// <summary>
    /// The panel's control definition file (PanelModelData.GetControlDefinition): its diagnostics
    /// options and, per device type, the status flags and commands the command &amp; control view
    /// shows. Joined from EvteTix's StatusDeviceLoader (011, itself ZENBEZA's StatusConfigReader,
    /// 035); IXRIREL's form takes only the file name, so the variant and class conditions of the
    /// file are not applied. An empty name loads nothing.
    /// </summary>
    internal sealed class ControlDefinition
    {
        private readonly ReadOnlyCollection<string> options;
        private readonly List<StatusDeviceData> devices;

        public ControlDefinition(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                options = new ReadOnlyCollection<string>(new string[0]);
                devices = new List<StatusDeviceData>();
                return;
            }

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            using (LoaderStream stream = new LoaderStream(filename))
            {
                xmldoc.Load(stream);
            }
            XmlNamespaceManager xmlNsMgr = new XmlNamespaceManager(xmldoc.NameTable);
            xmlNsMgr.AddNamespace("config", "urn:schemas-zenbeza-com:configuration");
            options = GetOptions(xmldoc.DocumentElement.SelectNodes("/config:configuration/config:options/config:option", xmlNsMgr));
            devices = GetDeviceStatus(xmldoc.DocumentElement.SelectNodes("/config:configuration/config:devices/config:device", xmlNsMgr));
        }

        /// <summary>
        /// Every device type of the definition, with its status flags and commands.
        /// </summary>
        public List<StatusDeviceData> GetDevicesStatusData()
        {
            return devices;
        }

        /// <summary>
        /// The device types that have a diagnostic report element.
        /// </summary>
        public List<StatusDeviceData> GetAtsDevices()
        {
            return devices.Where(d => d.ReportId != 0).ToList();
        }

        /// <summary>
        /// The diagnostics options of the definition (the optional commands the panel offers).
        /// </summary>
        public ICollection<string> GetDiagnosticsItems()
        {
            return options;
        }

        private static ReadOnlyCollection<string> GetOptions(XmlNodeList nodes)
        {
            if (nodes == null)
            {
                return new ReadOnlyCollection<string>(new string[0]);
            }
            return new ReadOnlyCollection<string>(nodes.Cast<XmlNode>().Select(n => n.InnerText).ToArray());
        }

        private static string GetValue(XmlNode node, string name)
        {
            XmlNode attr = node.Attributes.GetNamedItem(name);
            return attr == null ? null : attr.InnerText;
        }

        private static List<StatusDeviceData> GetDeviceStatus(XmlNodeList nodes)
        {
            const StringComparison comp = StringComparison.InvariantCultureIgnoreCase;
            List<StatusDeviceData> done = new List<StatusDeviceData>();
            foreach (XmlNode node in nodes)
            {
                var data = new StatusDeviceData();
                var temp = GetValue(node, "id");
                DiagnosticReportElement report;
                data.Id = temp != null ? (int)Enum.Parse(typeof(ATSDevices), temp, true) : 0;
                data.ReportId = temp != null && Enum.TryParse(temp, true, out report) ? (int)report : 0;
                temp = GetValue(node, "name");
                data.Name = temp != null ? CultureResources.GetString(temp) : null;
                data.TableName = GetValue(node, "tableName");
                data.IndexField = GetValue(node, "indexField");
                data.NameField = GetValue(node, "nameField");
                int index = 0;
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (childNode.LocalName.Equals("deviceStatus", comp))
                    {
                        data.DeviceStatusList = new List<StatusData>();
                        foreach (XmlNode node0 in childNode.ChildNodes)
                        {
                            StatusData tmp = new StatusData();
                            foreach (XmlNode node1 in node0.Attributes)
                            {
                                if (node1.Name.Equals("id", comp))
                                {
                                    tmp.Id = node1.InnerText;
                                }
                                else if (node1.Name.Equals("name", comp))
                                {
                                    ++index;
                                    tmp.Name = string.Format(CultureInfo.CurrentCulture, "{0}.-\x0020{1}", index, CultureResources.GetString(node1.InnerText));
                                }
                                else if (node1.Name.Equals("default", comp))
                                {
                                    tmp.Default = tmp.Show = node1.InnerText.Equals("true", comp);
                                }
                            }
                            data.DeviceStatusList.Add(tmp);
                        }
                    }
                    else if (childNode.LocalName.Equals("deviceCommands", comp))
                    {
                        data.CommandList = new List<IdName>();
                        foreach (XmlNode node0 in childNode.ChildNodes)
                        {
                            IdName tmp = new IdName();
                            foreach (XmlNode node1 in node0.Attributes)
                            {
                                if (node1.Name.Equals("id", comp))
                                {
                                    tmp.Id = Convert.ToInt32(node1.InnerText);
                                }
                                else if (node1.Name.Equals("name", comp))
                                {
                                    tmp.Name = CultureResources.GetString(node1.InnerText);
                                }
                            }
                            data.CommandList.Add(tmp);
                        }
                    }
                }
                done.Add(data);
            }
            return done;
        }
    }
}
