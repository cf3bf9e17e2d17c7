/*
 * Renders a device-configuration report as indented XML, either into a caller's stream or into a
 * file. BuildReport writes a header: a StartHere block with the inlined CSS text and a subtitle,
 * then the user and date lines. It then walks the device list, works out each device's row keys
 * (IdListMake) and sends every key through WorkWithOneRow and FillRowData. Those two use a
 * PropertyBuilder to turn database rows into sorted ReportItems, which PrReport writes as Property
 * elements. A ReportState value passed by reference tracks whether a "Device" Caption element is
 * still open, so it is closed before the next device type or device starts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Resources;
using UdPluginApi;
using UdPluginApi.Utilities;

namespace ZalvaRel.Configuration
{
    public class ReportBuilder
    {
        /// <summary>
        /// Receives exception details from both BuildReport overloads, which write to it only when
        /// its LogOn flag is set.
        /// </summary>
        private readonly IUdFailureLog m_log;
        /// <summary>
        /// Set to the StreamWriter of the report currently being built. Each BuildReport call
        /// replaces it, and it is disposed when that call's using block ends.
        /// </summary>
        private StreamWriter m_file;
        private string m_userName;
        private string m_dateTime;
        private IDbCommand m_dbComm;
        private XmlPropertyParser m_propParser;
        private TypeMaker m_typeMaker;
        private int m_panelId;
        /// <summary>
        /// Translates fixed labels such as "DateTime" and "User". The constructor falls back to
        /// TranslateLocally when the caller passes none.
        /// </summary>
        private GetTextDelegate m_getTextFun;        
        /// <summary>
        /// Read from its current position to the end by WriteSTYLE each time a report header is
        /// written. Nothing here rewinds it.
        /// </summary>
        private Stream m_cssFileStream;
        private TypeEditorClass m_typeEditors;
        /// <summary>
        /// Optional providers of extra report items for linked devices. FillRowData calls each one
        /// in list order and skips any that return null.
        /// </summary>
        public List<ExtraReportDelegate> ExtraReportDelegateList;


        /// <summary>
        /// Only stores its arguments, except for the text translator, which gets a default. No
        /// database or stream work happens until BuildReport runs.
        /// </summary>
        public ReportBuilder(IUdFailureLog failureLog, string userName, string dateTime,
            XmlPropertyParser propParser, TypeMaker typeMaker, IDbCommand dbComm,
            int panelId, GetTextDelegate getTextFunParam, Stream cssFileStream, TypeEditorClass typeEditors)
        {
            m_log = failureLog;
            m_userName = userName;
            m_dateTime = dateTime;
            m_dbComm = dbComm;
            m_propParser = propParser;
            m_typeMaker = typeMaker;
            m_typeEditors = typeEditors;
            m_cssFileStream = cssFileStream;
            m_panelId = panelId;
            if (getTextFunParam != null)
            {
                m_getTextFun = getTextFunParam;
            }
            else
            {
                m_getTextFun = TranslateLocally;
            }
          
        }

        /// <summary>
        /// Identity translator: "User" comes back as "User", so labels appear untranslated when no
        /// translator is supplied.
        /// </summary>
        private string TranslateLocally(string text)
        {
            return text;
        }

        /// <summary>
        /// Writes the report into the caller's stream and returns true, or returns false after
        /// logging if anything throws. The output may then already hold a partial document.
        /// </summary>
        public bool BuildReport(List<TTreeDeviceData> deviceData, Stream output)
        {
            try
            {
                // idList starts as null, so the check below makes IdListMake run again for every
                // device.
                List<int> idList = null;
                PropertyBuilder propBuilder = new PropertyBuilder(m_log, m_propParser, m_typeMaker, m_dbComm, m_panelId, m_getTextFun, m_typeEditors, null);

                using (StreamWriter f = m_file = new StreamWriter(output))
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.IndentChars = "    ";
                    // Keeps the XmlWriter from closing the StreamWriter. The using block decides
                    // when that writer is disposed.
                    settings.CloseOutput = false;

                    XmlWriter writerXml = XmlWriter.Create(m_file, settings);

                    writerXml.WriteStartDocument(true);
                    writerXml.WriteStartElement("DeviceConfiguration");

                    // The stream overload has no title, so the subtitle and the UserName line both
                    // start with an empty label, e.g. ": User".
                    WriteStartHere(writerXml, string.Empty);

                    writerXml.WriteStartElement("Devices");


                    writerXml.WriteElementString("UserName", GetUserTextAndValue(string.Empty));
                    writerXml.WriteElementString("DateTime", String.Format("{0}: {1}", m_getTextFun("DateTime"), m_dateTime));

                    int srCnt = 0;

                    // ROOT means no "Device" Caption element is open. WorkWithOneRow switches this
                    // to CAPTIONS when it opens one.
                    ReportState currentDevTypeLevel = ReportState.ROOT;

                    bool needStartingIdList = false;
                    if (idList == null) needStartingIdList = true;
                    foreach (TTreeDeviceData dev in deviceData)
                    {
                        if(needStartingIdList) idList = IdListMake(dev);

                        // Builds the property set for this device's type before any row is filled.
                        // str is reset to empty just below, so WorkWithOneRow will treat the type
                        // as new again.
                        propBuilder.PropertyCreator(dev.DevType);
                        string str = string.Empty;

                        writerXml.WriteElementString("DevCaption", dev.Caption);


                        // A null list (from a device without a table) writes only the DevCaption
                        // line for that device.
                        if (idList != null) foreach (int id in idList)
                        {
                            WorkWithOneRow(ref str, dev, propBuilder, writerXml, false, ref currentDevTypeLevel, id);
                        }

                        // Closes the "Device" Caption left open by the last row, so the next
                        // device's rows start a fresh element.
                        if (currentDevTypeLevel == ReportState.CAPTIONS)
                        {
                            writerXml.WriteEndElement();
                            currentDevTypeLevel = ReportState.ROOT;
                        }
                        srCnt++;
                    }

                    writerXml.WriteEndElement();
                    writerXml.WriteEndElement();
                    writerXml.WriteEndDocument();
                    // The two WriteEndElement calls above close Devices and DeviceConfiguration.
                    // Flushing pushes the buffered XML into the StreamWriter before the using
                    // block disposes it.
                    writerXml.Flush();
                }
                return true;
            }
            catch (Exception ex)
            {
                if(m_log.LogOn) m_log.Write(String.Format("Error: 'metaString': '{0}', 'output': '{1}'). Exception: '{2}'", deviceData, output, ex));
                return false;
            }
        }


        /// <summary>
        /// File variant: StreamWriter(filePath) creates or overwrites the file. If idList is
        /// non-null, that same key list is used for every device. If it is null, keys are queried
        /// per device as in the stream overload.
        /// </summary>
        public bool BuildReport(List<TTreeDeviceData> deviceData, String filePath, string title, List<int> idList)
        {
            FileInfo fi = new FileInfo(filePath);
            
            try
            {
                PropertyBuilder propBuilder = new PropertyBuilder(m_log, m_propParser, m_typeMaker, m_dbComm, m_panelId, m_getTextFun, m_typeEditors, null);

                using(StreamWriter f=m_file = new StreamWriter(filePath))
                {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "    ";
                settings.CloseOutput = false;

                XmlWriter writerXml= XmlWriter.Create(m_file, settings);

                writerXml.WriteStartDocument(true);
                writerXml.WriteStartElement("DeviceConfiguration");

                // The title becomes the subtitle label. With the identity translator, title "Panel
                // 1" gives "Panel 1: User".
                WriteStartHere(writerXml, title);

                writerXml.WriteStartElement("Devices");

                
                writerXml.WriteElementString("UserName", GetUserTextAndValue(title));
                writerXml.WriteElementString("DateTime", String.Format("{0}: {1}",m_getTextFun("DateTime"), m_dateTime));

                int srCnt = 0;

                ReportState currentDevTypeLevel = ReportState.ROOT;

                bool needStartingIdList = false;
                if (idList == null) needStartingIdList = true;
                foreach (TTreeDeviceData dev in deviceData)
                {
                    if (needStartingIdList) idList = IdListMake(dev);

                    propBuilder.PropertyCreator(dev.DevType);
                    string str = string.Empty;

                    writerXml.WriteElementString("DevCaption", dev.Caption);


                    if (idList != null) foreach (int id in idList)
                    {
                        WorkWithOneRow(ref str, dev, propBuilder, writerXml, false, ref currentDevTypeLevel, id);
                    }


                    // Same closing step as in the stream overload, run once per device after all
                    // its rows.
                    if (currentDevTypeLevel == ReportState.CAPTIONS)
                    {
                        writerXml.WriteEndElement();
                        currentDevTypeLevel = ReportState.ROOT;
                    }
                    srCnt++;
                }

                writerXml.WriteEndElement();
                writerXml.WriteEndElement();
                writerXml.WriteEndDocument();
                writerXml.Flush();
                writerXml.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (m_log.LogOn) m_log.Write(String.Format("Error: 'deviceData': '{0}', 'filePath': '{1}', 'title': '{2}', idList: '{3}'). Exception: '{4}'", deviceData, filePath, title, idList, ex));
                return false;
            }
        }
        /// <exception cref="System.Data.SqlClient.SqlException"></exception>
       private List<int> IdListMake(TTreeDeviceData dev)
       {
           // Returns the row keys to report for a device: null for a device with no table, a
           // single entry (the panel id) for a device with no panel field, otherwise every
           // matching row's key.
           List<int> idList = new List<int>();
           string sql = string.Empty;

           if (dev.TableName == null) return null; // это узел "список контроллеров"

           if (dev.PanelField == null) // если задана панель в нулевой вершине
           {
               idList.Add(m_panelId);
               return idList;
           }

           // Rows are ordered by the key column when there is no index field. Otherwise they are
           // ordered by the index column. The panel filter always compares the panel field to
           // m_panelId.
           if (dev.IndexField == null)
           {
               sql = String.Format(@"
                  select {0}
                  from {1}
                  where {2}={3}
                  order by {0}", dev.KeyField, dev.TableName, dev.PanelField,
                         m_panelId);
           }

           else if (dev.DescrField == null)
           {
               sql = String.Format(@"
                select {0}, {1} from {2} 
                where {3}={4}
                order by {5}", dev.KeyField, dev.IndexField, dev.TableName, dev.PanelField,
                       m_panelId, dev.IndexField);
           }
           else
           {
               sql = String.Format(@"
                select {0}, {1}, {2} from {3} 
                where {4}={5}
                order by {6}", dev.KeyField, dev.IndexField, dev.DescrField, dev.TableName, dev.PanelField,
                       m_panelId, dev.IndexField);
           }

           // Only the first column, the key, is read. The extra index or description columns in
           // the query are not used here.
           foreach(  object[] row in DBMgr.GetArray(m_dbComm, sql))
           {
               // Unboxing with (int) needs the key column to come back as a boxed Int32, or an
               // InvalidCastException ends the report through BuildReport's catch.
               idList.Add((int)row[0]);
           }
           return idList;
       }
       
       /// <summary>
       /// Writes the StartHere header: an Images element with link attributes and the CSS text as
       /// content, a Title element and a SubTitle built by GetUserTextAndValue.
       /// </summary>
       private void WriteStartHere(XmlWriter xw, String s)
       {
           xw.WriteStartElement("StartHere");
           xw.WriteStartElement("Images");

           xw.WriteAttributeString("xlink", "http://www.w3.org/1999/xlink");
           xw.WriteAttributeString("href", "favicon.ico");

           // The stylesheet is written as text inside Images, after its attributes and before the
           // element is closed.
           WriteSTYLE(xw);
           xw.WriteEndElement();

           xw.WriteStartElement("Title");
           xw.WriteAttributeString("RelPath", "");
           xw.WriteAttributeString("ImageSrc", "_javascript:refpage.html");
           xw.WriteEndElement();

           xw.WriteElementString("SubTitle", GetUserTextAndValue(s));

           xw.WriteEndElement();
       }
        /// <summary>
        /// Formats "label: translated User". An empty label yields ": User" with the identity
        /// translator.
        /// </summary>
        private String GetUserTextAndValue(string str)
        {
            return String.Format("{0}: {1}", str, m_getTextFun("User"));
        }

       

        /// <summary>
        /// Tracks across calls whether the "Device" Caption element written by WorkWithOneRow is
        /// still open.
        /// </summary>
        enum ReportState { ROOT, CAPTIONS }

       /// <exception cref="System.Data.SqlClient.SqlException"></exception>
        private void WorkWithOneRow(ref string prev, TTreeDeviceData t, PropertyBuilder pb, XmlWriter xw, bool addProps, ref ReportState cl, int rowKey)
       {
           // prev holds the last device type loaded into the builder. The match ignores case, so
           // "ups" and "UPS" count as the same type and the properties are not rebuilt.
           if (prev == null || !prev.Equals(t.DevType, StringComparison.InvariantCultureIgnoreCase))
           {
               if (t.DevType != null)
               {
                   pb.PropertyCreator(t.DevType);
                   prev = t.DevType; 
                   // A change of type while a "Device" Caption is open closes it first, so each
                   // element holds rows of one type only.
                   if (t.Caption != null && cl == ReportState.CAPTIONS)
                   {
                       xw.WriteEndElement();
                       cl = ReportState.ROOT;
                   }


               }
           }

            if (t.DevType != null)
            {
                // Opens at most one "Device" Caption per run of rows. Later rows are nested in it
                // until a type change or the end of the device closes it.
                if (cl != ReportState.CAPTIONS)
                {
                    xw.WriteStartElement("Caption");
                    xw.WriteAttributeString("Name", "Device");
                    xw.WriteAttributeString("DevType", t.DevType);
                    cl = ReportState.CAPTIONS;
                }

                // Both BuildReport overloads pass addProps as false, so cp stays null and no
                // DevHeaderCaption is written from them.
                string cp = null;
                if (addProps) cp = t.Caption; //если  addProps==true, в строку описания добавляются данные из поля Caption
                FillRowData(t, pb, xw, cp, rowKey);
            }
       }

        /// <exception cref="System.Data.SqlClient.SqlException"></exception>
        private void FillRowData(TTreeDeviceData t, PropertyBuilder pb, XmlWriter xw, String s, int rowKey)
       {
           // Writes one RightDevice Caption for a single row. It holds the row's own properties,
           // then items from linked devices and from the extra delegates.
           List<ReportItem> reportItems = new List<ReportItem>();
           ReportItemComparer cmpr = default(ReportItemComparer);
           string keyValue = string.Empty;
           keyValue = t.KeyField;
           
           // Loads the row identified by rowKey, using the device's key field. Gray-out and type
           // modifiers are then applied before the items are read.
           pb.FillPropertiesWithData(keyValue, rowKey);

           pb.ApplyGrayOut(pb.GetPropertyBag(), false);
           pb.ApplyTypesModifiers();

           AdditionalGridData additionalGridData;
           int? subPropPos;
           // subPropPos comes back null when there is no position to report. In that case the
           // SubPropPos attribute is left out.
           pb.ReadReportItems(reportItems, out subPropPos);
           reportItems.Sort(cmpr);

           int deviceHeaderCaptionRows = 0;

           if (s != null)
           {
               xw.WriteElementString("DevHeaderCaption", s);
               deviceHeaderCaptionRows = 1;
           }

           xw.WriteStartElement("Caption");
           xw.WriteAttributeString("Name", "RightDevice");
            if(subPropPos != null)
            xw.WriteAttributeString("SubPropPos", subPropPos.ToString());

           // Items are grouped two to a CellNo3 Caption: the element opens on odd items and closes
           // on even ones. With no header line, 3 items give counters 1, 2, 3, and the third
           // closes its own element because the counter equals the count.
           bool first = true;
           foreach (ReportItem pbi in reportItems)
           {
               if (first)
               {
                   xw.WriteStartElement("Caption");
                   xw.WriteAttributeString("Name", "CellNo3");
               }
               // The running counter is passed as subPropRow, so only a row whose first item gets
               // 0 is labelled Name/Value. Every later item is labelled Descr or Value2.
               PrReport(xw, pbi, deviceHeaderCaptionRows);
               deviceHeaderCaptionRows++;
               if (!first || deviceHeaderCaptionRows == reportItems.Count) xw.WriteEndElement();
               first = !first;
           }

           // Each extra-grid entry names a field whose value selects a linked device type. Its
           // properties are appended to this same row.
           if (t.ExtraGridData != null)
           {
               
               foreach (AdditionalGridData g in t.ExtraGridData )
               {
                    object x;
                    additionalGridData = g;
                   
                   pb.GetPropertyValue(additionalGridData.FieldName, SpecType.value, out x);

                   // An empty value means no linked device for this entry, so nothing is written
                   // for it.
                   if (x.ToString().Length == 0)
                       {
                           continue;
                       }

                   if (t.DevType == "UPS")
                   {
                       if ((int)x == 2 || (int)x == 3)
                       {   // rezerv DeviceType==2 or =3, but config we must read with class = 0
                           x = 0; 
                       }
                   }
                    AdditionalDeviceData a;
                    // The value is converted to Int16 with the invariant culture before the
                    // lookup. Without a match, nothing is written for this entry.
                    if(additionalGridData.FindDeviceDataByParam(Convert.ToInt16(x, System.Globalization.CultureInfo.InvariantCulture), out a))
                    {
                       reportItems = new List<ReportItem>();
                       // A clone is used so that rebuilding for the linked device type leaves pb's
                       // own properties as they were.
                       PropertyBuilder newpb = pb.Clone() as PropertyBuilder;
                       newpb.PropertyCreator(a.DeviceType);
                       newpb.FillPropertiesWithData(t.KeyField, rowKey);
                       newpb.GetPropertyValues(reportItems);

                       reportItems.Sort(cmpr);

                       first = true;
                       foreach (ReportItem pbi in reportItems)
                       {
                           if (first)
                           {
                               xw.WriteStartElement("Caption");
                               xw.WriteAttributeString("Name", "CellNo3");
                           }
                           PrReport(xw, pbi, 1);
                           // Closes a CellNo3 element on each second item, or at the item that
                           // equals the list's last element, so an odd count still closes.
                           if (!first || pbi.Equals(reportItems[reportItems.Count - 1])) xw.WriteEndElement();
                           first = !first;
                       }

                       // additional stuff
                       if(ExtraReportDelegateList!=null)
                       {
                           foreach(ExtraReportDelegate e in ExtraReportDelegateList)
                           {
                               // Each delegate gets the linked device type, panel, row key, parser
                               // and editors, and returns its own items or null.
                               reportItems = e(a.DeviceType, m_panelId, rowKey, m_propParser, m_typeEditors);
                                if(reportItems!=null)
                               {
                                   reportItems.Sort(cmpr);

                                   first = true;
                                   foreach (ReportItem pbi in reportItems)
                                   {
                                       if (first)
                                       {
                                           xw.WriteStartElement("Caption");
                                           xw.WriteAttributeString("Name", "CellNo3");
                                       }
                                       PrReport(xw, pbi, 1);
                                       if (!first || pbi.Equals(reportItems[reportItems.Count - 1])) xw.WriteEndElement();
                                       first = !first;
                                   }
                                }

                           }
                    
                       }
                   }
               }
               
           }

           
           // Closes the RightDevice Caption opened above, after any linked-device and delegate
           // items.
           xw.WriteEndElement();
       }
       /// <summary>
       /// Writes one Property element for an item's description and, if the item has a value, a
       /// second one for the value. subPropRow 0 marks the first row of a group.
       /// </summary>
       private void PrReport(XmlWriter xw, ReportItem reportItem, int subPropRow)
       {
            xw.WriteStartElement("Property");
            
           // Name is chosen from two flags: row 0 without header gives Name, later row without
           // header gives Descr, later row with header gives Header, row 0 with header gives
           // HeaderEmpty.
           if (subPropRow == 0 && reportItem.propHeader == false)
           {
               xw.WriteAttributeString("Name", "Name");
           }
           else if (subPropRow != 0 && reportItem.propHeader == false)
           {
               xw.WriteAttributeString("Name", "Descr");
           }
           else if (subPropRow != 0 && reportItem.propHeader == true)
           {
               xw.WriteAttributeString("Name", "Header");
           }

           else if (subPropRow == 0 && reportItem.propHeader == true)
           {
               xw.WriteAttributeString("Name", "HeaderEmpty");
           }

           xw.WriteValue(reportItem.description);
            xw.WriteValue("&#160;");
            xw.WriteEndElement();
            // Items with a null value, such as headers, get only the description element.
            if (reportItem.value != null)
            {
                xw.WriteStartElement("Property");
                if (subPropRow == 0)
                {
                    xw.WriteAttributeString("Name", "Value");
                }
                else
                {
                    xw.WriteAttributeString("Name", "Value2");
                }

                // Hidden items have their value masked with asterisks. An empty value is replaced
                // by a space marker, so the cell is not left empty.
                if (reportItem.hide == true)
                {
                    xw.WriteValue("*****");
                }
                else if (reportItem.value == string.Empty)
                {
                    xw.WriteValue("&#160;");
                }
                else
                {
                    xw.WriteValue(reportItem.value);
                }

                xw.WriteEndElement();
            }
            
          


        }

        /// <summary>
        /// Copies the whole CSS stream into the current element as text.
        /// </summary>
        private void WriteSTYLE(XmlWriter xw)
        {
            byte[] buffer = new byte[1000];
            int len;
            ASCIIEncoding aeDecoder = new ASCIIEncoding();
            // Reads in 1000-byte chunks until Read returns 0. ASCII uses one byte per character,
            // so splitting at chunk edges never cuts a character.
            while ((len = m_cssFileStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                String out1 = aeDecoder.GetString(buffer, 0, len);
                xw.WriteValue(out1);
            }
            
        }
    }


}
