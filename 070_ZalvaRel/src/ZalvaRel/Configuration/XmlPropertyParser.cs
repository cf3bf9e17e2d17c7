/*
 * Reads an XML stream describing calibration devices and keeps, for each device, its attributes,
 * validation rules, custom insert/delete stored procedure names and a TreeNode tree of property
 * definitions. It also builds a lookup of field dependences keyed by target field. The constructor
 * does all parsing: ParseXML walks the ns:device elements, then ParseDependences reads the first
 * ns:dependences block. Any node carrying loadClass or loadVariant goes through IsConditionalsTrue
 * against the ILoaderContext and is dropped when its condition fails. After construction the
 * public getters only search deviceDataList by device name, ignoring case, and use the first
 * match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using UdPluginApi.Utilities;

namespace ZalvaRel.Configuration
{
	/// <summary>Podpora pro XML konfiguraci vlastních kalibračních zařízení.</summary>
	/// <remarks>ZALVAREL-752</remarks>
	public class XmlPropertyParser
	{
		/// <summary>Logovací nástroj</summary>
		private readonly IUdFailureLog failureLog;

		/// <summary>Kořenový element XML dokumentu definující kalibrační zařízení.</summary>
		private readonly XmlElement rootNode;

		/// <summary>Jmenný prostor aplikace pro namespace manager.</summary>
		private readonly XmlNamespaceManager namespaceManager;

		/// <summary>Model dat pro volitelnou podporu pro podmíněné příkazy pro kalibrační
		///   zařízení v XML konfiguraci.</summary>
		private readonly ILoaderContext loaderContext;

		/// <summary>Seznam kalibračních zařízení.</summary>
		private readonly IList<TDeviceData> deviceDataList;

		/// <summary>Funkce pro získání zobrazovaného textu.</summary>
		private readonly GetTextDelegate getTextFun;

		/// <summary>
		/// Maps a target field id (the toField attribute) to the dependence entries that affect it.
		/// It is null when the XML has no dependences element or reading it failed.
		/// </summary>
		private readonly IDictionary<string, IList<ConnectionSettings>> dependenceDictionary;

		/// <summary>Konstruktor</summary>
		public XmlPropertyParser(IUdFailureLog failureLog, Stream dataStream, ILoaderContext loaderContext, GetTextDelegate getTextFunParam, string nameSpace)
		{
			this.failureLog = failureLog;
			this.loaderContext = loaderContext;
			var xmlDoc = new XmlDocument();
			xmlDoc.Load(dataStream);

			rootNode = xmlDoc.DocumentElement;
			namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
			// Every XPath query in this class uses the ns prefix, so device, dependences,
			// customInsert/customDelete and storedProcedure elements must be in the nameSpace
			// namespace. The LocalName checks elsewhere ignore the namespace.
			namespaceManager.AddNamespace("ns", nameSpace);

			deviceDataList = new List<TDeviceData>();

			// getTextFun must be set before ParseXML, because LoadXml translates captions, hints
			// and extension names through it. Without a supplied function, text passes through
			// unchanged.
			if (getTextFunParam != null)
			{
				getTextFun = getTextFunParam;
			}
			else
			{
				// Otherwise use dummy
				getTextFun = GetDummyText;
			}

			// Devices are parsed before dependences, and both rely on every field assigned above.
			// Exceptions from ParseXML propagate out of the constructor, whereas ParseDependences
			// logs them and yields null.
			ParseXML();
			dependenceDictionary = ParseDependences();
		}

		/// <summary>
		/// Returns the entries whose toField equals fieldId, using the dictionary's default
		/// case-sensitive key comparison. It returns null when there is no such entry or no
		/// dependence data at all.
		/// </summary>
		internal IList<ConnectionSettings> GetLookupEntries(string fieldId)
		{
			if (dependenceDictionary != null)
			{
				IList<ConnectionSettings> lst;
				if (!dependenceDictionary.TryGetValue(fieldId, out lst))
				{
					return null;
				}

				return lst;
			}

			return null;
		}

		/// <summary>
		/// Default getter
		/// </summary>
		private string GetDummyText(string text)
		{
			return text;
		}

		/// <summary>
		/// Gets device validation rule set.
		/// </summary>
		public List<ValidationRule> GetDeviceValidationRules(string deviceName)
		{
			// Returns null for an unknown device. For a known one it returns validRules as left by
			// ParseValidationData, which assigns it only when the device's first child is
			// validationRules.
			for (int index = 0; index < deviceDataList.Count; index++)
			{
				var ddd = deviceDataList[index];
				if (ddd.DeviceName.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase))
				{
					return ddd.validRules;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets device custom delete commands.
		/// </summary>
		public string[] GetDeviceCustomDelete(string deviceName)
		{
			// Returns null both for unknown names and for devices whose XML has no customDelete
			// element.
			foreach (var ddd in deviceDataList)
			{
				if (ddd.DeviceName.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase))
				{
					return ddd.CustomDelete;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets device custom insert commands.
		/// </summary>
		public string[] GetDeviceCustomInsert(string deviceName)
		{
			foreach (var ddd in deviceDataList)
			{
				if (ddd.DeviceName.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase))
				{
					return ddd.CustomInsert;
				}
			}

			return null;
		}

		/// <summary>Pro konkrétní název zařízení a konkrétní pojmenovanou vlastnost
		///   zjistí minimální a maximální hodnotu</summary>
		/// <param name="deviceName">Název kalibračního zařízení</param>
		/// <param name="fieldName">Pojmenovaná vlastnost kalibračního zařízení, pro kterou
		///   zjišťujeme minimální a maximální povolenou hodnotu.</param>
		/// <param name="recLimit">Maximální povolený počet záznamů o kalibračním zařízení.</param>
		/// <returns>Minimální a maximální hodnota</returns>
		public TPair GetMinMaxValue(string deviceName, string fieldName, out int recLimit)
		{
			string tableName;
			// An unknown device name throws here instead of producing the -1/-1 pair; recLimit
			// comes from the same lookup.
			TreeNode rootNode = GetDeviceData(deviceName, out tableName, out recLimit);
			if (rootNode == null)
			{
				throw new Exception("Neplatný název kalibračního zařízení: " + deviceName + ".");
			}

			var propertyData = new TPropertyData();

			// -1/-1 survives only when the device exists but no node in its tree has an Id equal
			// to fieldName.
			TPair minMax = new TPair {
										first = -1,
										second = -1
									};

			// ZALVAREL-798: Pokud Máme min a max jako číslo (nepodařilo se ho číslo převést) -> chyba
			if (NodesWork(rootNode.Nodes, fieldName, ref propertyData))
			{
				// Min and Max default to an empty string, which is read as 0. So
				// a field found without min/max yields 0/0, not -1/-1, and non-numeric text throws
				// a FormatException.
				minMax.first = string.IsNullOrEmpty(propertyData.Min) ? 0 : Convert.ToInt32(propertyData.Min);
				minMax.second = string.IsNullOrEmpty(propertyData.Max) ? 0 : Convert.ToInt32(propertyData.Max);
			}

			return minMax;
		}

		/// <summary>Vyhledávací algoritmus.</summary>
		private bool NodesWork(TreeNodeCollection collection, string fieldNameSearchFor, ref TPropertyData propertyData)
		{
			// For all nodes in collection
			for (var index = 0; index < collection.Count; index++)
			{
				// This is a depth-first preorder search, and each node's Tag must hold a
				// TPropertyData whose Id is compared ignoring case. propertyData is overwritten on
				// every visit, so its value is meaningful only when the method returns true.
				propertyData = (TPropertyData)collection[index].Tag;

				// If current property has the given name then found ...
				if (propertyData.Id.Equals(fieldNameSearchFor, StringComparison.InvariantCultureIgnoreCase))
				{
					return true;
				}

				if (collection[index].Nodes != null)
				{
					// Nested propertyBag subtrees are searched before later siblings, so the first
					// hit in document order wins.
					if (NodesWork(collection[index].Nodes, fieldNameSearchFor, ref propertyData))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Gets device property data.
		/// </summary>
		public TreeNode GetDeviceData(string deviceName, out string tableName, out int recordsLimit)
		{
			for (var index = 0; index < deviceDataList.Count; index++)
			{
				var ddd = deviceDataList[index];
				if (ddd.DeviceName.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase))
				{
					recordsLimit = ddd.MaxRecordsLimit;
					tableName = ddd.TableName;
					return ddd.PropertyTree;
				}
			}

			// When no device matches, the out values are -1 and string.Empty alongside the null
			// tree.
			recordsLimit = -1;
			tableName = string.Empty;
			return null;
		}

		/// <summary>
		/// Gets device property data.
		/// </summary>
		public TreeNode GetDeviceData(string deviceName)
		{
			for (var index = 0; index < deviceDataList.Count; index++)
			{
				var ddd = deviceDataList[index];
				if (ddd.DeviceName.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase))
				{
					return ddd.PropertyTree;
				}
			}

			return null;
		}

		/// <summary>ZALVAREL-849: Gets the maximum number of records supported by
		///   a particular calibration device.</summary>
		public int GetDeviceMaxRecords(string deviceName)
		{
			// A null name short-circuits to -1, the same value returned for an unknown device or
			// for a device without maxRecords.
			if (deviceName == null)
			{
				return -1;
			}

			for (var index = 0; index < deviceDataList.Count; index++)
			{
				var ddd = deviceDataList[index];
				if (ddd.DeviceName.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase))
				{
					return ddd.MaxRecordsLimit;
				}
			}

			return -1;
		}

		/// <summary>ZALVAREL-849: Gets the name of the key field for a certain
		///   calibration device.</summary>
		public string GetKeyName(string deviceName)
		{
			// Returns string.Empty for null or unknown names.
			if (deviceName == null)
			{
				return string.Empty;
			}

			for (var index = 0; index < deviceDataList.Count; index++)
			{
				var ddd = deviceDataList[index];
				if (ddd.DeviceName.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase))
				{
					return ddd.KeyFieldName;
				}
			}

			return string.Empty;
		}

		/// <summary>Parsování xml podle jmenného prostoru.</summary>
		private IDictionary<string, IList<ConnectionSettings>> ParseDependences()
		{
			try
			{
				// Only the first dependences element under the root is read. Its children are
				// dependence elements, each with a device attribute and field children whose field
				// attribute is an integer.
				XmlNodeList xnl = rootNode.SelectNodes("ns:dependences", namespaceManager);
				if (xnl.Count == 0)
				{
					return null;
				}

				var retVal = new Dictionary<string, IList<ConnectionSettings>>();
				string id;
				foreach (XmlNode dependence in xnl[0].ChildNodes)
				{
					if (IsConditionalsTrue(dependence))
					{
						string deviceName = null;
						foreach (XmlAttribute attr in dependence.Attributes)
						{
							if (attr.Name.Equals("device", StringComparison.InvariantCultureIgnoreCase))
							{
								deviceName = attr.Value;
							}
						}

						foreach (XmlNode fld in dependence.ChildNodes)
						{
							if (fld.LocalName.Equals("field", StringComparison.InvariantCultureIgnoreCase))
							{
								// A field without a field attribute keeps source id 0. Non-numeric
								// text makes Convert throw, and the catch below then discards all
								// dependences.
								int deviceFieldId = 0;
								foreach (XmlAttribute attr in fld.Attributes)
								{
									if (attr.Name.Equals("field", StringComparison.InvariantCultureIgnoreCase))
									{
										deviceFieldId = Convert.ToInt32(attr.Value);
									}
								}

								foreach (XmlNode val in fld.ChildNodes)
								{
									IList<ConnectionSettings> list;
									// ConnectionSettings serves as a plain record here: Host
									// carries the dependence's device name, Port the source field
									// number, UserName the value's text and Password its condition
									// attribute.
									var data = new ConnectionSettings
									{
										Host = deviceName,
										Port = deviceFieldId,
										UserName = val.InnerText
									};

									id = null;
									foreach (XmlAttribute attr in val.Attributes)
									{
										if (attr.Name.Equals("toField", StringComparison.InvariantCultureIgnoreCase))
										{
											id = attr.Value;
										}
										else if (attr.Name.Equals("condition", StringComparison.InvariantCultureIgnoreCase))
										{
											data.Password = attr.Value;
										}
									}

									// Entries are grouped by toField, so several values pointing
									// at the same target field accumulate in one list in document
									// order.
									if (!retVal.TryGetValue(id, out list))
									{
										list = new List<ConnectionSettings>();
										retVal.Add(id, list);
									}

									list.Add(data);
								}
							}
						}
					}
				}

				return retVal;
			}
			catch (Exception ex)
			{
				// Any failure while reading dependences is logged when logging is on and leaves
				// the whole lookup null. GetLookupEntries then returns null for every field.
				if (failureLog.LogOn)
				{
					failureLog.Write(string.Format("XmlPropertyParser ParseXML ERROR: {0}", ex.ToString()));
				}

				return null;
			}

		}

		/// <summary>
		/// Parsování xml podle jmenného prostoru.
		/// </summary>
		private void ParseXML()
		{
			// Only direct ns:device children of the root are considered. A device that fails its
			// loadClass/loadVariant condition is never added, so lookups for it return the
			// not-found values.
			XmlNodeList xnl = rootNode.SelectNodes("ns:device", namespaceManager);
			TDeviceData deviceData;
			foreach (XmlNode device in xnl)
			{
				if (IsConditionalsTrue(device))
				{
					XmlAttributeCollection attributeList = device.Attributes;
					deviceData = new TDeviceData();
					// -1 means no record limit and remains when the maxRecords attribute is
					// absent.
					deviceData.MaxRecordsLimit = -1;

					foreach (XmlAttribute attribute in attributeList)
					{
						// Attribute names are matched exactly, so case matters.
						if (attribute.Name == "name")
						{
							deviceData.DeviceName = attribute.Value;
						}
						else if (attribute.Name == "maxRecords")
						{
							// ZALVAREL-849: str or -1 for unlimited
							deviceData.MaxRecordsLimit = int.Parse(loaderContext.TryLoadIntegerValue(attribute.Value));
						}
						else if (attribute.Name == "table")
						{
							deviceData.TableName = attribute.Value;
						}
						else if (attribute.Name == "keyFieldName")
						{
							deviceData.KeyFieldName = attribute.Value;
						}
					}

					// For each device the steps run in this order: validation rules, custom
					// commands, then the property tree. n counts options blocks across the whole
					// device and feeds each property's Ord.
					ParseValidationData(deviceData, device);
					deviceData.CustomDelete = LoadCustomDelete(device);
					deviceData.CustomInsert = LoadCustomInsert(device);

					deviceData.PropertyTree = new TreeNode();
					int n = 0;
					LoadXml(deviceData.PropertyTree, device, true, ref n);
					// Names are not checked for uniqueness; with duplicates every getter returns
					// the device added first.
					deviceDataList.Add(deviceData);
				}
			}
		}

		/// <summary>
		/// Both conditions must hold, and a node with neither attribute is accepted. loadClass
		/// names a class that must be defined in the loader context, or, with a leading '!', must
		/// not be.
		/// </summary>
		private bool IsConditionalsTrue(XmlNode device)
		{
			XmlNode nodeAttr = device.Attributes.GetNamedItem("loadClass");
			if (nodeAttr != null)
			{
				string data = nodeAttr.Value;

				if (data.StartsWith("!") ? loaderContext.IsClassDefined(data.Substring(1)) : !loaderContext.IsClassDefined(data))
				{
					return false;
				}
			}

			nodeAttr = device.Attributes.GetNamedItem("loadVariant");
			if (nodeAttr != null)
			{
				string data = nodeAttr.Value;

				// If StartsWith ! -> negation
				bool isNot = data.StartsWith("!");
				if (isNot)
				{
					data = data.Substring(1);
				}

				int variantId = loaderContext.GetVariant();
				bool loadVariant;
				int variant;

				// A plain number sets a minimum variant: with loadVariant="3", current variant 2
				// gives loadVariant false and the node is rejected, while "!3" would accept it.
				// Other text is read by IntegerIterator and checked for membership.
				if (int.TryParse(data, out variant))
				{
					loadVariant = variantId >= variant;
				}
				else
				{
					loadVariant = new IntegerIterator(data).Contains(variantId);
				}

				// The leading '!' inverts the test: the node is rejected when a negated condition
				// matched or a plain one did not.
				if ((isNot && loadVariant) || (!isNot && !loadVariant))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Recursion method for loading xml data and store it to treeview.
		/// </summary>
		private void LoadXml(TreeNode propertyTree, XmlNode rootNode, string category, ref int n)
		{
			// One call handles the children of one options element as a single property, so every
			// recognised child fills the same propertyData. Only name creates newNode, attaches it
			// under propertyTree and sets its Tag, so a propertyBag child needs name to come
			// before it.
			TreeNode newNode = null;
			var propertyData = new TPropertyData();
			propertyData.Max = string.Empty;
			propertyData.Min = string.Empty;

			foreach (XmlNode node in rootNode.ChildNodes)
			{
				// Non-element children such as text or comments are skipped, as are elements that
				// fail their conditions.
				if (node.NodeType != XmlNodeType.Element || !IsConditionalsTrue(node))
				{
					continue;
				}

				string localName = node.LocalName;
				switch (localName)
				{
					// Name je absolutni dotazovaci cesta k vlastnosti - tabulka.sloupec
					case "name":
						newNode = new TreeNode(node.InnerText);
						propertyTree.Nodes.Add(newNode);

						propertyData.Id = node.InnerText;
						// Ord is the block counter from the bool overload: properties of a
						// device's first options block get 1, the second block's get 2.
						propertyData.Ord = n;      // order in data file
						propertyData.Category = category;
						newNode.Tag = propertyData;
						break;
					// Zobrazovaci text parametru
					case "caption":
						XmlNode attrText = node.Attributes.GetNamedItem("text");

						string caption = getTextFun(node.InnerText);

						// The translated caption serves as a format string when a text attribute
						// exists. For example, if getTextFun returns "Axis {0}" and text="X", the
						// caption becomes "Axis X".
						propertyData.Caption = (attrText != null)
							? string.Format(caption, attrText.Value)
							: caption;
						break;
					case "readOnly":
						// Convert.ToBoolean accepts only true/false text, in any case, and throws
						// otherwise. The same value also sets PermanentReadOnly.
						propertyData.ReadOnly =
							Convert.ToBoolean(node.InnerText, CultureInfo.InvariantCulture);
						propertyData.PermanentReadOnly = propertyData.ReadOnly;
						break;
					case "type":
						propertyData.Type = node.InnerText;
						break;
					case "dataTypeConv":
						propertyData.DataTypeConv = node.InnerText;
						break;
					case "hint":
						propertyData.Hint = getTextFun(node.InnerText);
						break;
					// Minimalni hodnota option
					case "min":
						// Min and Max are stored as resolved strings and stay string.Empty unless
						// these elements appear; GetMinMaxValue converts them later.
						propertyData.Min = loaderContext.TryLoadIntegerValue(node.InnerText);
						break;
					// Maximalni hodnota option
					case "max":
						propertyData.Max = loaderContext.TryLoadIntegerValue(node.InnerText);
						break;
					case "editor":
						XmlNodeList xnl = node.ChildNodes;
						if (xnl == null)
						{
							break;
						}

						foreach (XmlNode editorNode in xnl)
						{
							if (editorNode.LocalName == "name")
							{
								propertyData.Editor = editorNode.InnerText;
							}
							else if (editorNode.LocalName == "treeLevel")
							{
								// treeLevel must be numeric text within the Int16 range, or
								// Convert throws.
								propertyData.editorData.SetTreeLevel(Convert.ToInt16(editorNode.InnerText, CultureInfo.InvariantCulture));
							}
							else if (editorNode.LocalName == "showInForm")
							{
								foreach (XmlNode formNode in editorNode.ChildNodes)
								{
									// When several form elements pass their conditions, the last
									// one wins.
									if (formNode.LocalName.Equals("form", StringComparison.InvariantCultureIgnoreCase) && IsConditionalsTrue(formNode))
									{
										propertyData.editorData.showInForm = formNode.InnerText;
									}
								}
							}
							else if (editorNode.LocalName.Equals("writeSql", StringComparison.InvariantCultureIgnoreCase))
							{
								var writeSqlList = new List<TWriteSQLData>();
								TWriteSQLData writeSqlData = new TWriteSQLData();

								foreach (XmlNode editorWriteSqlNode in editorNode.ChildNodes)
								{
									// Each sql child adds one entry. forEachSelected starts false
									// and is changed only by an attribute named exactly
									// forEachSelected.
									if (editorWriteSqlNode.LocalName.Equals("sql", StringComparison.InvariantCultureIgnoreCase))
									{
										writeSqlData.editWriteSQL = editorWriteSqlNode.InnerText;
										writeSqlData.forEachSelected = false;

										foreach (XmlAttribute attribute in editorWriteSqlNode.Attributes)
										{
											if (attribute.Name == "forEachSelected")
											{
												writeSqlData.forEachSelected =
													Convert.ToBoolean(attribute.InnerText, CultureInfo.InvariantCulture);
											}
										}

										writeSqlList.Add(writeSqlData);
									}
								}

								propertyData.editorData.AddWriteSqlCollection(writeSqlList);
							}
						}

						break;
					// Seznam polozek v dropdown seznamu
					case "dropDownEditor":
						propertyData.DropDownEditor = node.InnerText;
						break;

					// Generovani podslozek k nadrazenemu prvku
					case "propertyBag":
						// A propertyBag turns this property into a container whose Type is
						// PropBag's assembly-qualified name. Passing false selects the bool
						// overload, which loads each nested options block as a child of newNode
						// with an empty category and ignores extension elements.
						propertyData.Type = typeof(PropBag).AssemblyQualifiedName;
						LoadXml(newNode, node, false, ref n);
						break;
					case "propertyDependences":
						propertyData.SetTag(node.InnerText);
						break;

					case "options":
					    XmlNodeList nlOptions = node.ChildNodes;
					    if (nlOptions == null)
					    {
					        break;
					    }

					    // Only option groups that carry a dependence attribute are read. An empty
					    // dependence puts its options in the unconditional definedValues list;
					    // otherwise each option is listed in definedValuesByLevel under every
					    // integer the dependence expands to.
					    List<NameDefValue> nameDef = null;
					    var defValueDependency = new Dictionary<int, IList<NameDefValue>>();

					    foreach (XmlNode nOptionItem in nlOptions)
						{
							if (nOptionItem.NodeType != XmlNodeType.Element)
							{
								continue;
							}
							XmlNode nAttributeDependenceOnOptionItem = nOptionItem.Attributes.GetNamedItem("dependence");
							if (IsConditionalsTrue(nOptionItem) && nAttributeDependenceOnOptionItem != null)
							{
								string sDependenceOnOptionItem = nAttributeDependenceOnOptionItem.InnerXml;

								IntegerIterator itDependence =
									sDependenceOnOptionItem.Equals(string.Empty, StringComparison.Ordinal)
									? null
									: GetDependenceOptionItem(sDependenceOnOptionItem);
								XmlNodeList nlOptionList = nOptionItem.ChildNodes;

								foreach (XmlNode xOption in nlOptionList)
								{
									if (xOption.NodeType != XmlNodeType.Element || !IsConditionalsTrue(xOption))
									{
										continue;
									}
									var ndOption = new NameDefValue();
									// nactu text komboboxu
									ndOption.SetName(xOption.InnerText);
									// nactu hodnotu komboboxu (druhy vstup)
									XmlNode nAttributeValue = xOption.Attributes.GetNamedItem("value");
									if (nAttributeValue != null)
									{
										string val = nAttributeValue.InnerText;
										// A value of TRUE/FALSE in any case becomes 1/0, empty
										// text is kept as a string, and any other text must be an
										// integer or Convert throws. Without a value attribute no
										// default is set.
										if (StringComparer.InvariantCultureIgnoreCase.Equals("TRUE", val))
										{
											ndOption.SetDefValue(1);
										}
										else if (StringComparer.InvariantCultureIgnoreCase.Equals("FALSE", val))
										{
											ndOption.SetDefValue(0);
										}
										else if(val.Length == 0)
										{
											ndOption.SetDefValue((object)val);
										}
										else
										{
											ndOption.SetDefValue(Convert.ToInt32(val));
										}
									}

									if (itDependence == null)
									{
										if (nameDef == null)
										{
											nameDef = new List<NameDefValue>();
										}
										nameDef.Add(ndOption);
									}
									else				// Zavislost na nadrazene property
									{
										// The same option object is appended to the list of every
										// value the iterator yields, after any options already
										// stored for that value.
										foreach (int depVal in itDependence)
										{
											IList<NameDefValue> l;
											if (!defValueDependency.TryGetValue(depVal, out l))
											{
												l = new List<NameDefValue>();
												defValueDependency.Add(depVal, l);
											}

											l.Add(ndOption);
										}
									}
								}
							}

						}
						// definedValues stays null when no group had an empty dependence, while
						// definedValuesByLevel is always a dictionary, possibly empty.
						propertyData.definedValues = nameDef;
						propertyData.definedValuesByLevel = defValueDependency;
						break;

					// Data pro nastaveni dat pri vyberu z databaze a zmene dat v databazi
					case "ComboSQL":
						XmlNodeList xnlComboSql = node.ChildNodes;
						if (xnlComboSql == null)
						{
							break;
						}

						List<NameType> nameTypeList = null;
						Dictionary<int, IList<NameType>> nameTypeListDependence = new Dictionary<int, IList<NameType>>();

						// This mirrors options, but each group becomes one NameType list. The
						// name, id and default attributes feed SetName, SetDefValue (kept as text)
						// and SetMask, and the element text becomes the type name.
						foreach (XmlNode xnNode in xnlComboSql)
						{
							if (IsConditionalsTrue(xnNode))
							{
								XmlNode xnDependence = xnNode.Attributes.GetNamedItem("dependence");
								if (xnDependence != null)
								{
									string sDependence = xnDependence.InnerXml;

									IntegerIterator depVal = sDependence.Equals(string.Empty, StringComparison.Ordinal)
																? null
																: GetDependenceOptionItem(sDependence);
									var ntOption = new List<NameType>();
									foreach (XmlNode nts in xnNode.ChildNodes)
									{
										if (!IsConditionalsTrue(nts))
										{
											continue;
										}

										var nt = new NameType();
										foreach (XmlAttribute xAttribute in nts.Attributes)
										{
											switch (xAttribute.Name)
											{
												case "name":
													nt.SetName(xAttribute.InnerText);
													break;
												case "id":
													nt.SetDefValue((object)xAttribute.InnerText);
													break;
												case "default":
													nt.SetMask(xAttribute.InnerText);
													break;
												default:
													break;
											}
										}

										nt.SetTypeName(nts.InnerText);
										ntOption.Add(nt);
									}

									if (depVal == null)
									{
										if (nameTypeList == null)
										{
											nameTypeList = new List<NameType>();
										}

										nameTypeList.AddRange(ntOption);
									}
									else
									{
										foreach (int val in depVal)
										{
											// Dictionary.Add is used here, so a dependence value
											// can map to only one ComboSQL group; a repeated value
											// throws ArgumentException. All values of one group
											// share the same list instance.
											nameTypeListDependence.Add(val, ntOption);
										}
									}
								}
							}
						}

						propertyData.nameTypes = nameTypeList;
						propertyData.nameTypesByLevel = nameTypeListDependence;
						break;

					case "readSql":
						propertyData.ReadSQL = node.InnerText;
						break;

					case "headerRequired":
					    bool headerRequired;
					    // true maps to Editable and false to None; the text Hidden, in any case,
					    // maps to Hidden, and any other text maps to None.
					    if (bool.TryParse(node.InnerText, out headerRequired))
					    {
					        propertyData.Protected = headerRequired ? ProtectedLevel.Editable : ProtectedLevel.None;
					    }
					    else if ("Hidden".Equals(node.InnerText, StringComparison.InvariantCultureIgnoreCase))
					    {
					        propertyData.Protected = ProtectedLevel.Hidden;
					    }
					    else
					    {
					        propertyData.Protected = ProtectedLevel.None;
					    }

					    break;

					case "keyFieldName":
						// Only a keyFieldName element that has a name attribute is stored, as the
						// pair of that name and the element text.
						XmlNode valueAttribute = node.Attributes.GetNamedItem("name");

						if (valueAttribute != null)
						{
							var s1 = valueAttribute.Value;
							var s2 = node.InnerText;
							propertyData.AddAttribute(s1, s2);
						}
						break;
				}
			}
		}

		/// <summary>
		/// ZALVAREL-1215: Parses a dependence option item to an integer iterator.
		/// </summary>
		private IntegerIterator GetDependenceOptionItem(string sDependenceOnOptionItem)
		{
			/*
			 * dependence="0, 3-6, 11" --> "0,3-6,11"
			 * dependence="{cnc.axis}:{cnc.cutting}:0,3-6" --> "1.1.0,3-6"
			 */

			string[] s = sDependenceOnOptionItem.Split(',');
			// Each comma-separated item is split on ':', every part is resolved by
			// TryLoadIntegerValue, and the parts are rejoined with '.'. The rebuilt list is then
			// handed to IntegerIterator with ',' and ':' as separators.
			for (int i = 0; i < s.Length; i++)
			{
				string[] s3 = s[i].Split(':');
				for (int k = 0; k < s3.Length; k++)
				{
					s3[k] = loaderContext.TryLoadIntegerValue(s3[k]);
				}

				s[i] = string.Join(".", s3);
			}

			sDependenceOnOptionItem = string.Join(",", s);

			return new IntegerIterator(sDependenceOnOptionItem, ',', ':');
		}

		private string[] LoadCustomDelete(XmlNode rootNode)
		{
			return LoadCustomCommand(rootNode, "customDelete");
		}

		private string[] LoadCustomInsert(XmlNode rootNode)
		{
			return LoadCustomCommand(rootNode, "customInsert");
		}

		private string[] LoadCustomCommand(XmlNode rootNode, string customName)
		{
			// customName is looked up in the ns namespace, as is storedProcedure below.
			var xmlMain = rootNode.SelectSingleNode("ns:" + customName, namespaceManager);
			// Returns null when the device has no such element; an element without storedProcedure
			// children gives an empty array.
			if (xmlMain == null)
			{
				return null;
			}
			var storedProcedures = new List<string>();

			var xnl = xmlMain.SelectNodes("ns:storedProcedure", namespaceManager);
			foreach (XmlNode storedProcedureNode in xnl)
			{
				storedProcedures.Add(storedProcedureNode.InnerText);
			}

			return storedProcedures.ToArray();
		}


		private void ParseValidationData(TDeviceData deviceData, XmlNode rootNode)
		{
			string s;
			XmlNodeList xnlRules = rootNode.ChildNodes;
			// Rules are read only when the device's very first child node is validationRules. If a
			// comment precedes it or it appears further down, validRules is not assigned.
			if (xnlRules != null && xnlRules.Item(0).LocalName.Equals("validationRules", StringComparison.InvariantCultureIgnoreCase))
			{
				deviceData.validRules = new List<ValidationRule>();
				foreach (XmlNode node in xnlRules.Item(0).ChildNodes)
				{
					// Non-rule children and rules that fail their conditions are skipped. A rule
					// is still added when some of sql, result or textResult are missing.
					if (IsConditionalsTrue(node) && node.LocalName.Equals("rule", StringComparison.InvariantCultureIgnoreCase))
					{
						var rule = new ValidationRule();
						foreach (XmlNode childNode in node.ChildNodes)
						{
							if (childNode.LocalName.Equals("sql", StringComparison.InvariantCultureIgnoreCase))
							{
								rule.sql = childNode.InnerText;
							}
							else if (childNode.LocalName.Equals("result", StringComparison.InvariantCultureIgnoreCase))
							{
								foreach (XmlAttribute a in childNode.Attributes)
								{
									if (a.LocalName.Equals("test", StringComparison.InvariantCultureIgnoreCase))
									{
										s = a.InnerText;
										// A test value matching none of the ValidationResult.Test
										// constants leaves relation at its default.
										switch (s)
										{
											case ValidationResult.Test.GT:
												rule.relation = CompSign.grater;
												break;

											case ValidationResult.Test.EQU:
												rule.relation = CompSign.equal;
												break;

											case ValidationResult.Test.LT:
												rule.relation = CompSign.smaller;
												break;

											case ValidationResult.Test.COMPARE:
												rule.relation = CompSign.compare;
												break;

											case ValidationResult.Test.CUSTOM:
												rule.relation = CompSign.custom;
												break;
										}
									}
								}

								// ZALVAREL-1252: Attribut: null = text, neměřit
								if (childNode.InnerText.Equals(ValidationResult.Test.NULL, StringComparison.InvariantCultureIgnoreCase))
								{
									rule.result = null;
								}
								else
								{
									// Any result other than the NULL marker must be integer text,
									// or Convert throws out of the constructor.
									rule.result = Convert.ToInt32(childNode.InnerText);
								}
							}
							else if (childNode.LocalName.Equals("textResult", StringComparison.InvariantCultureIgnoreCase))
							{
								rule.text = childNode.InnerText;
							}
						}

						deviceData.validRules.Add(rule);
					}
				}
			}
		}

		/// <summary>
		/// Recursion method for loading properties sub-nodes and store it to treeview.
		/// </summary>
		/// <remarks>Add extension in ZALVAREL-1265.</remarks>
		private void LoadXml(TreeNode propertyTree, XmlNode rootNode, bool extension, ref int n)
		{
			// Walks a device (extension true) or a propertyBag (extension false). Each options
			// child becomes one property and advances n before loading, and all other elements are
			// ignored.
			foreach (XmlNode node in rootNode.ChildNodes)
			{
				string localName = node.LocalName;
				switch (localName)
				{
					// ZALVAREL-1265: Attribut "name" na root Nodu, vnoreni do stromu
					case "extension":
						{
							// An extension counts only at device level and only with a non-blank
							// name attribute. Its translated name becomes the category of each
							// options block inside it.
							if (extension && IsConditionalsTrue(node))
							{
								string caption = node.Attributes.GetNamedItem("name")?.Value;
								if (string.IsNullOrWhiteSpace(caption))
								{
									continue;
								}

								caption = getTextFun(caption);
								foreach (XmlNode xChild in node.ChildNodes)
								{
									if (xChild.LocalName == "options" && IsConditionalsTrue(xChild))
									{
										n++;
										LoadXml(propertyTree, xChild, caption, ref n);
									}
								}
							}

							continue;
						}

					case "options":
						if (IsConditionalsTrue(node))
						{
							n++;
							LoadXml(propertyTree, node, string.Empty, ref n);
						}

						continue;
				}
			}
		}
	}
}
