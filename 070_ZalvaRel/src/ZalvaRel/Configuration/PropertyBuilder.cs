using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing.Design;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using System.Linq;

namespace ZalvaRel.Configuration
{
    /// <summary>
    /// Builds up property structures to use for grid manipulations
    /// Using Xml source file description, allows to populate defined properties from the database
    /// This class is used mostly for the fast devices, which are defined in standard form through Xml source files
    /// For more complex devices compound logic must be used, but some methods of this class still can be applied to generated properties
    /// </summary>
    public class PropertyBuilder : ICloneable
    {
        private readonly IUdFailureLog mLog;

        private readonly TypeMaker mTypeMaker;

        private readonly XmlPropertyParser mPropParser;
        private readonly TypeEditorClass mEditorTypeClass;
        private readonly GetTextDelegate mGetTextFun;

        private readonly AfterDBDataChanged mAfterDataChangedFun = null;
        private readonly int mPanelId;
        private PropBag mProps;
        private string mDescrFieldName = null;
        private bool mNewRecord = false;
        private string mDevType = null;
        private readonly IDbCommand mComm = null;

        public PropertyBuilder(IUdFailureLog failureLog, XmlPropertyParser propParser, TypeMaker typeMaker,
            IDbCommand dbComm, int panelId, GetTextDelegate getTextFunParam, TypeEditorClass typeEditorParam,
            AfterDBDataChanged afterDataChangedFun)
        {
            mLog = failureLog;
            mTypeMaker = typeMaker;
            mPropParser = propParser;
            mEditorTypeClass = typeEditorParam;
            mGetTextFun = getTextFunParam;

            mProps = new PropBag(mTypeMaker, panelId, mGetTextFun, typeEditorParam) { DBCommand = dbComm };
            mPanelId = panelId;

            mComm = dbComm;
            mAfterDataChangedFun = afterDataChangedFun;
        }

        /// <summary>
        /// A builder whose record changes call nothing back (IXRIREL's DGPItemList).
        /// </summary>
        public PropertyBuilder(IUdFailureLog failureLog, XmlPropertyParser propParser, TypeMaker typeMaker,
            IDbCommand dbComm, int panelId, GetTextDelegate getTextFunParam, TypeEditorClass typeEditorParam)
            : this(failureLog, propParser, typeMaker, dbComm, panelId, getTextFunParam, typeEditorParam, null)
        {
        }

        public object Tag { get => mProps.Tag; set => mProps.Tag = value; }

        public string DevType => mDevType;

        private void SetDevType(string devType)
        {
            mDevType = devType;
        }

        internal IDbCommand GetDbCommand()
        {
            return mComm;
        }

        internal void ApplyTableData(TTableData additionalData)
        {
            mProps.AdditionlData = additionalData;
            foreach (PropertySpec spec in mProps.PropertySpecList)
            {
                if (spec.SubProperty != null)
                {
                    spec.SubProperty.AdditionlData = additionalData;
                }
            }
        }

        // Создание описателей всех свойств по одному устройству, основываясь в первую очередь на xml файле описания
        // и добавляя необходимые расширения
        private PropBag CreateAllProps(TreeNodeCollection nodes, PropBag bagToCopy)
        {
            PropBag result = new PropBag(mTypeMaker, mPanelId, mGetTextFun, mEditorTypeClass) { DBCommand = GetDbCommand(), Tag = mProps.Tag };

            for (int i = 0; i < nodes.Count; i++)
            {
                PropertySpec prop = new PropertySpec(nodes[i].Tag as TPropertyData, mGetTextFun);
                result.PropertySpecList.Add(prop);
                // When a sub-bag is supplied, every node points at that same bag and its children
                // are ignored.
                if (bagToCopy != null)
                {
                    prop.Value = bagToCopy;
                    prop.SetAdditionalObject(bagToCopy);
                    prop.SetEditorTypeName(typeof(PropBag).AssemblyQualifiedName);
                    prop.ReadOnly = false;
                }
                else if (nodes[i].Nodes.Count > 0)
                {
                    PropBag bag = CreateAllProps(nodes[i].Nodes, null);
                    prop.Value = bag;
                    prop.SetAdditionalObject(bag);
                    prop.ReadOnly = false;
                }
            }
            return result;
        }

        // Создание описателей всех свойств по одному устройству, основываясь в первую очередь на xml файле описания
        // и добавляя необходимые расширения
        public bool PropertyCreator(TreeNodeCollection nodes, PropBag subBag)
        {
            if (nodes == null)
                return false;
            // The existing bag is replaced, not merged.
            mProps = CreateAllProps(nodes, subBag);
            return true;
        }

        /// <summary>
        /// Create properties for particular device
        /// </summary>
        /// <param name="deviceName">
        /// Device type name
        /// </param>
        /// <returns>
        /// Return false if description was not found in parser
        /// </returns>
        public bool PropertyCreator(string deviceName)
        {
            SetDevType(deviceName);

            // Создание вершины дерева описателей для определенного устройства
            TreeNode root = mPropParser.GetDeviceData(deviceName, out string description, out int iD);
            if (root == null)
                return false;
            mProps = CreateAllProps(root.Nodes, null);
            mDescrFieldName = description;
            return true;
        }

        /// <summary>
        /// Get properties from parser for device
        /// </summary>
        /// <param name="deviceName">Device type name</param>
        /// <returns>Object contains property bag</returns>
        public PropBag PropertyBagCreator(string deviceName)
        {
            SetDevType(deviceName);
            TreeNode root = mPropParser.GetDeviceData(deviceName, out string description, out int id);
            if (root == null)
                return null;
            return CreateAllProps(root.Nodes, null);
        }

        public string GerPropertyMainTable()
        {
            return mDescrFieldName;
        }

        public void GetPropertyValue(string Id, SpecType specType, out object value)
        {
            PropBag.GetPropValue(mProps, Id, specType, out value);
        }

        public void GetPropertySpec(string Id, out PropertySpec value)
        {
            PropBag.FindPropertySpec(mProps, Id, out value);
        }

        public void GetPropertyValues(ICollection<ReportItem> values)
        {
            mProps.FillReportItems(mProps, values, out int? _);
        }

        // Заполнение отчетного документа актуальными значениями свойств устройства и фиксация значения SIM ID
        internal void ReadReportItems(ICollection<ReportItem> reportRowBag, out int? simId)
        {
            mProps.FillReportItems(mProps, reportRowBag, out simId);
        }

        // Заполнение данных свойств данными из OleDBdataReader, без осуществления дополнительных запросов к БД
        internal void LoadRowValues(object[] dataRow, ref int startIndex, IList<object[]> valuesArray)
        {
            PropBag.LoadValuesFromRow(mLog, mProps, dataRow, ref startIndex, valuesArray);
        }

        // Заполнение только одного свойства, для генерации отчетного файла по состоянию на конкретную ячейку, а не всю таблицу
        public void SetPropValue(string psId, object strValue)
        {
            PropBag.SetPropValue(psId, strValue, mProps);
        }

        // используется для отображения НЕФИКСИРОВАННЫХ Device параметров при отображении документа сконфигурированных Device в окне Configuration Report
        public void SetProperty(PropertyType propType, string id, string value)
        {
            mProps.SetPropertyAttribute(propType, id, value);
        }

        public void SetAllReadOnly()
        {
            mProps.SetAllReadOnly(true);
        }

        /// <summary>
        /// Get first free position for record
        /// Method may used to fill gaps or to find last record
        /// </summary>
        /// <param name="nodeData">
        /// Device summary used for range checking
        /// </param>
        /// <returns>
        /// First free position in table for device
        /// Or error code
        /// </returns>
        public ERangeChecking GetFirstFreePosition(TTreeDeviceData nodeData, int panelId, out int freePos)
        {
            TreeNode root = mPropParser.GetDeviceData(nodeData.DevType, out string description, out int iD);
            if (root == null)
            {
                freePos = -1;
                return ERangeChecking.rcNotDef;
            }

            TPair range = mPropParser.GetMinMaxValue(nodeData.DevType, nodeData.IndexField, out int maxRecords);

            // A first bound of -1 means no range is defined. The range then becomes 1 through the
            // device's maximum record count.
            if (range.first == -1)
            {
                range.first = 1;
                range.second = maxRecords;
            }

            // Строим запрос на все существующие индексы в таблице
            string cmdText = SqlCommandBuilder.BuildSelectSQLCommand(nodeData.TableName, nodeData.IndexField, string.Format(CultureInfo.InvariantCulture, SQLConsts.WherePanelIDInvariant, nodeData.PanelField, panelId), null); ;
            List<object[]> busylocs = DBMgr.GetArray(GetDbCommand(), cmdText);
            // With no rows in the table, the lowest allowed index is free.
            if (busylocs.Count == 0)
            {
                freePos = range.first;
                return ERangeChecking.rcOK;
            }

            HashSet<int> busylocSet = new HashSet<int>();
            foreach (var row in busylocs)
            {
                // Values that are null or not integers are ignored, so they never block a
                // position.
                if (int.TryParse(row[0]?.ToString(), out int id))
                {
                    busylocSet.Add(id);
                }
            }

            // The lowest gap is returned. For example, with busy indexes {1,2,4} and a range of
            // 1–10, the result is 3.
            for (int i = range.first; i <= range.second; i++)
            {
                if (!busylocSet.Contains(i))
                {
                    freePos = i;
                    return ERangeChecking.rcOK;
                }
            }

            freePos = -1;
            return ERangeChecking.rcNotDef;
        }

        // Если firstIndex = -1, то найти самое минимальное свободное место, иначе на свободное место выше, и не более, чем на 100 свбодных ячеек отстоящее от firstIndex
        public ERangeChecking GetFirstFreePositionAbove(TTreeDeviceData nodeData, int panelId,
            int firstIndex, out int freePos)
        {
            TreeNode root = mPropParser.GetDeviceData(nodeData.DevType, out string description, out int iD);
            if (root == null)
            {
                freePos = -1;
                return ERangeChecking.rcNotDef;
            }

            TPair range = mPropParser.GetMinMaxValue(nodeData.DevType, nodeData.IndexField, out int maxRecords);

            if (range.first == -1)
            {
                range.first = 1;
                range.second = maxRecords;
            }

            // Строим запрос на все существующие индексы в таблице
            string unformattedSQLCommand = SqlCommandBuilder.BuildSelectSQLCommand(nodeData.TableName, nodeData.IndexField,
                string.Format(CultureInfo.InvariantCulture, SQLConsts.WherePanelIDAndIndex, nodeData.PanelField, panelId, nodeData.IndexField, firstIndex),
                nodeData.IndexField);
            List<object[]> busylocs = DBMgr.GetArray(GetDbCommand(), unformattedSQLCommand);
            // The first candidate is the next index, but never below the range's first position.
            int firstCandidate = Math.Max(firstIndex + 1, range.first);
            // With nothing above firstIndex, the first candidate is taken directly, as long as it
            // stays within range.
            if (busylocs.Count == 0 && firstCandidate <= range.second)
            {
                freePos = firstCandidate;
                return ERangeChecking.rcOK;
            }

            HashSet<int> busylocSet = new HashSet<int>();
            foreach (var row in busylocs)
            {
                if (int.TryParse(row[0] != null ? row[0].ToString() : string.Empty, out int id))
                {
                    busylocSet.Add(id);
                }
            }

            // The scan starts at the first candidate, so lower gaps are never returned.
            for (int i = firstCandidate; i <= range.second; i++)
            {
                if (!busylocSet.Contains(i))
                {
                    freePos = i;
                    return ERangeChecking.rcOK;
                }
            }

            freePos = -1;
            return ERangeChecking.rcNotDef;
        }

        // Проверяет попадает ли диапазон в допустимые границы устройства
        internal bool IsRangeFree(string devType, string indexField, int first, int second)
        {
            TreeNode root = mPropParser.GetDeviceData(devType, out string description, out int iD);
            // Devices without a description put no limit on positions.
            if (root == null)
                return true;
            TPair range = mPropParser.GetMinMaxValue(devType, indexField, out iD);
            // An undefined range (first ≤ -1) accepts any position. Otherwise both bounds must lie
            // inside it.
            return range.first <= -1 || (first >= range.first && !(second > range.second));
        }

        internal bool IsPositionFree(string devType, string indexField, int position)
        {
            return this.IsRangeFree(devType, indexField, position, position);
        }

        // Returns property bag
        public PropBag GetPropertyBag()
        {
            // After a load that found no rows, callers get null instead of the bag.
            return mNewRecord
                ? null
                : mProps;
        }

        /// <summary>
        /// Initialize read only property values by DB method. 
        /// </summary>
        /// <param name="deviceType">
        /// Название устройства
        /// </param>
        /// <param name="currentPanelId">
        /// ID текущей панельки для простых свойств устройства, не принадлежащих физически an других панелькам
        /// </param>
        /// <param name="multiSelect">
        /// Множественный выбор.
        /// </param>
        public void ApplyAccessLimits(string deviceType, int currentPanelId, bool multiSelect)
        {
            // All flags are reset first, so limits from an earlier call do not build up.
            mProps.SetAllReadOnly(false);
            ApplyGrayOut(mProps, multiSelect);
            // Начало: Дополнительно накладываем ограничения панели на выбор устройства
            if (currentPanelId <= 0)
                return;
            IList<ConnectionSettings> arr = mPropParser.GetLookupEntries(deviceType);
            if (arr == null)
                return;
            foreach (ConnectionSettings owner in arr)
            {
                // The lookup's Host field holds an SQL format string that takes the panel id. The
                // Port field holds the value that triggers the restriction.
                string sql = string.Format(CultureInfo.InvariantCulture, owner.Host, currentPanelId);
                // The query must return at least one row whose first value is an int, or this line
                // throws.
                int res = (int)DBMgr.GetSingleValuesArray(GetDbCommand(), sql)[0];
                if (owner.Port == res)
                {
                    mProps.SetReadOnly(owner.UserName, true);
                    // An empty password string marks the property to be blanked as well as made
                    // read-only. A null password only locks it.
                    if (owner.Password != null && owner.Password.Length == 0)
                    {
                        PropertySpec prop;
                        GetPropertySpec(owner.UserName, out prop);
                        prop.Value = string.Empty;
                    }
                }
            }
            // Конец: Дополнительно накладываем ограничения панели на выбор устройства
        }

        // Рекурсивное применение модификаторов доступа, включая подсвойства
        internal void ApplyGrayOut(PropBag propertyBag, bool DisableOnConflict)
        {
            try
            {
                foreach (PropertySpec prop in propertyBag.PropertySpecList)
                {
                    // Nested bags are handled recursively. A property with a sub-bag is never
                    // itself checked for gray-out.
                    if (prop.SubProperty != null)
                    {
                        ApplyGrayOut(prop.SubProperty, DisableOnConflict);
                        continue;
                    }

                    // Пришли в конец дерева, в который уже входят подсвойства
                    // проверка наличия модифицирующей описи
                    if (prop.HasAnyGrayOutData)
                    {
                        if (!DisableOnConflict)
                        {
                            CheckValueGrayOut(propertyBag, prop);
                        }
                        else
                        {
                            // With an additional object, the owner's stored values close their
                            // dependents. Otherwise the current owner selection is used.
                            if (prop.GetAdditionalObject() == null)
                            {
                                CheckOwnerGrayOut(propertyBag, prop);
                            }
                            else
                            {
                                GrayOutOwnerDependents(propertyBag, prop);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (mLog.LogOn)
                {
                    mLog.Write(string.Format(CultureInfo.InvariantCulture, TXT.T113, ex));
                }

            }
        }

        // Проверяет значение свойства b устанавливает ReadOnly для зависимых. Применяется при старте работы
        private void CheckValueGrayOut(PropBag currentProps, PropertySpec prop)
        {
            int? val = null;
            object valObj = prop.Value;
            DeviceDataCollection checkOwnerData = valObj as DeviceDataCollection;
            if (checkOwnerData != null)
            {
                if (prop.EditorTypeName == null)
                {
                    return;
                }
                // An empty owner collection is passed as -1, not null.
                val = checkOwnerData.Count > 0 ? checkOwnerData[0].Index : -1;
            }
            else if (valObj is int || valObj is bool)
            {
                val = Convert.ToInt32(prop.Value, CultureInfo.InvariantCulture);
            }
            else if (!(valObj == null || (valObj is string && string.IsNullOrEmpty(valObj as string)) || valObj is DBNull))
            {
                return;
            }

            IEnumerable<NameDefValue> nameValue = prop.GetGrayOutData(val);
            if (nameValue == null)
            {
                return;
            }

            ApplyGrayOutModifiers(currentProps, nameValue);
        }


        // Проверяет значение свойства и устанавливает ReadOnly для зависимых. Применяется после обновления данных
        private void CheckOwnerGrayOut(PropBag currentProps, PropertySpec prop)
        {
            DeviceDataCollection checkOwnerData = prop.Value as DeviceDataCollection;
            if (checkOwnerData == null)
            {
                return;
            }

            int checkOwnerValue = checkOwnerData.Count > 0 ? checkOwnerData[0].Index : -1;

            IEnumerable<NameDefValue> nameValue = prop.GetGrayOutData(checkOwnerValue);
            if (nameValue == null)
            {
                return;
            }

            ApplyGrayOutModifiers(currentProps, nameValue);
        }

        // Закрывает зависимые переменные, так как владелец закрывается при помощи Deps  
        private void GrayOutOwnerDependents(PropBag currentProps, PropertySpec ownerProp)
        {
            // Закрытие всех выбывших значений подсвойства
            foreach (object oVal in (System.Collections.IEnumerable)ownerProp.GetAdditionalObject())
            {
                PropertySpec subProp = ownerProp;
                IEnumerable<NameDefValue> nameValue = subProp.GetGrayOutData(oVal is DBNull 
                    ? (int?)null 
                    : Convert.ToInt32(oVal, CultureInfo.InvariantCulture));
                if (nameValue == null)
                    continue;
                foreach (NameDefValue pair in nameValue)
                {
                    currentProps.SetReadOnly(pair.Name, true);
                }
            }
        }

        private void ApplyGrayOutModifiers(PropBag currentProps, IEnumerable<NameDefValue> nameValue)
        {
            foreach (NameDefValue pair in nameValue)
            {
                currentProps.SetReadOnly(pair.Name, true);
                // A default is written only when its text is empty. It blanks the dependent, while
                // other defaults leave its value unchanged.
                if (pair.DefValue != null && pair.DefValue.ToString().Length == 0)
                {
                    GetPropertySpec(pair.Name, out PropertySpec prop);
                    if (prop != null)
                        prop.Value = pair.DefValue;
                }
            }
        }

        // Для вспомогательных настроек, таких как точность счета импульсов. приведение к нуля   
        // Отдельно проверяется значение свойства Utility как Enum TEnergyUsers 
        // и из TEnergyUsers делается только самый простой вывод о том, есть пользователь или нет.
        // В дальнейизем возможно расширить это объстрение для анализа детальных данных.
        public void ApplyTypesModifiers()
        {
            ApplyTypesModifiers(mProps);
        }

        // Метод, вызываемые ApplyTypesModifiers рекурсивно
        private void ApplyTypesModifiers(PropBag propertyBag)
        {
            foreach (PropertySpec prop in propertyBag.PropertySpecList)
            {
                if (prop.SubProperty != null)
                {
                    ApplyTypesModifiers(prop.SubProperty);
                    continue;
                }

                // Пришли в конец дерева, в который уже входят подсвойства
                // проверка наличия одного из условий:
                // С типом указано точки выборки
                if (prop.EditorTypeName != null)
                {
                    // Editor-backed properties are only looked at when their collection has at
                    // least one item. Only the first item's Index is used.
                    if (!(prop.Value is DeviceDataCollection checkOwnerData) || checkOwnerData.Count <= 0)
                    {
                        continue;
                    }
                    // Анализ только первого элемента анализируемой коллекции
                }
                else if (prop.Value is int || prop.Value is Enum)
                {
                    //  Простой тип
                }
                else if (prop.Value == null || (prop.Value is string val && string.IsNullOrEmpty(val)) || prop.Value is DBNull)
                {
                    // Типов выборки нет
                }
                else
                {
                    // 100% то СТРОКОВЫЙ ТИП или любой другой - нет смысла начинать искать модифицирующую ведомость
                    // Например для фильтра на наборе история энергии
                    continue;
                }

                // Применить модификацию для текущего свойства
                // Найти описание модификаций для текущего значения свойства    
                int? propOption;
                if (prop.EditorTypeName != null)
                {
                    // У анализируемого свойства есть TypeEditor, нужно идентифицировать активность
                    // property spec по привязке к активным Get Value property spec (владельцам мастер значений)
                    DeviceDataCollection checkOwnerData = prop.Value as DeviceDataCollection;

                    propOption = checkOwnerData[0].Index;
                }
                else if (prop.Value is int || prop.Value is Enum)
                {
                    propOption = Convert.ToInt32(prop.Value, CultureInfo.InvariantCulture);
                }
                else
                {
                    // тип свойства свбодного формата, например TPulse: Divider; Abonent;  Correct
                    propOption = null;
                }

                // Идентификация посдедовательносьти типов модифицируемого свойства!
                IEnumerable<NameType> typeMod = prop.GetTypeModifierData(propOption);
                if (typeMod == null)
                    continue;
                foreach (NameType pair in typeMod)
                {
                    // Если имя модифицируемого свойства = "", то модификации не произойдет
                    if (!string.IsNullOrEmpty(pair.TypeName))
                    {
                        SetProperty(PropertyType.propType, pair.Name, pair.TypeName);
                    }

                    // Маска должна применяться в любом случае
                    SetProperty(PropertyType.propMin, pair.Name, pair.Mask);
                }
            }
            //  Знаю, что может показаться, что код похож на ApplyGrayOut но разница есть
        }

        public void FillPropertiesWithData(string keyField, int? keyValue)
        {
            // A null keyValue becomes key 0, because Convert.ToInt64(null) returns 0.
            FillPropertiesWithData(keyField, new List<long>() { Convert.ToInt64(keyValue) });
        }

        public void FillPropertiesWithData(string keyField, IList<long> keyValues)
        {
            List<string> propertyNames = new List<string>();
            List<PropertySpec> group = new List<PropertySpec>();
            // Props that fill extra information
            PropBag.CollectPropertyIds(this.mProps, propertyNames, group);
            // Ids are collected before this check. Without a main table, nothing is read from the
            // database.
            if (string.IsNullOrEmpty(mDescrFieldName))
                return;
            TTableData addData = new TTableData
            {
                tableName = mDescrFieldName,
                keyFieldName = keyField,
                keyValuesList = keyValues
            };
            ApplyTableData(addData);

            string joinedPropNames = string.Join(",", propertyNames);
            string cmdText = SqlCommandBuilder.BuildSelectSQLCommand(
                mDescrFieldName,
                joinedPropNames,
                SqlCommandBuilder.BuildINConditions(mDescrFieldName + "." + keyField, keyValues), null);
            List<object[]> allPropModifArray = DBMgr.GetArray(GetDbCommand(), cmdText);
            // No matching rows marks a new record, and GetPropertyBag then returns null.
            mNewRecord = allPropModifArray.Count == 0;
            // Идентификация свойств, имеющих одинаковые данные для списка KeyValues
            if (allPropModifArray.Count > 1)
            {
                int length = allPropModifArray[0].Length;
                object[] sameValues = new object[length];
                for (int j = 0; j < length; j++)
                {
                    object currVal = allPropModifArray[0][j];
                    for (int k = 0; k < allPropModifArray.Count; k++)
                    {
                        // currVal is the first row's value. A null there would throw, because
                        // Equals is called on it.
                        if (!currVal.Equals(allPropModifArray[k][j]))
                        {
                            sameValues[j] = string.Empty;
                            break;
                        }
                        if (k == allPropModifArray.Count - 1)
                        {
                            sameValues[j] = allPropModifArray[0][j];
                        }
                    }
                }
                int ix = 0;
                LoadRowValues(sameValues, ref ix, allPropModifArray);
                // Заполнение свойств, которые имеют SelectSQL. Isn't typically!!!
                object objVal;
                foreach (PropertySpec spec in group)
                {
                    int i = 0;
                    bool sameVal = true;

                    string prevVal = string.Empty;
                    objVal = string.Empty;

                    foreach (long keyVal in keyValues)
                    {
                        string custSql = spec.ReadSQL;
                        allPropModifArray = ReadPropertiesWithData(mDescrFieldName, keyField, new List<long>() { keyVal }, custSql, GetDbCommand());
                        // A null result means the string-parameter lookup found no row. That key
                        // is then left out of the comparison.
                        if (allPropModifArray != null)
                        {
                            objVal = (mEditorTypeClass.GetEditor(spec.EditorTypeName) as UITypeEditorDisplay).ToDisplayValue(allPropModifArray, mTypeMaker);
                            // Обработка строкового представления данных
                            if (i == 0)
                            {
                                // Инициализация
                                prevVal = objVal.ToString();
                            }
                            else
                            {
                                // Обработка нескольких одинаковых свойств
                                if (!objVal.ToString().Equals(prevVal, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Последующее значение отличается от предыдущего
                                    sameVal = false;
                                    break;
                                }
                            }
                            ++i;
                        }
                    }

                    DeviceDataCollection singleDevOwner = objVal as DeviceDataCollection;
                    if (singleDevOwner != null)
                    {
                        // Класс владельца одного устройства, по-идее все устройства одного типа должны иметь равновесное владение
                        SetPropValue(spec.Id, sameVal ? singleDevOwner : new DeviceDataCollection());
                    }
                    else
                    {
                        SetPropValue(spec.Id, sameVal ? objVal.ToString() : null);
                    }
                }

            }
            else if (allPropModifArray.Count == 1)
            {
                int ix = 0;
                LoadRowValues(allPropModifArray[0], ref ix, null);

                // Заполнение свойств, которые имеют SelectSQL. Isn't typically!!!
                foreach (PropertySpec spec in group)
                {
                    // Undefined sql command for the property which need provide SQL query string to get value, for example for pulse_table
                    if (spec.ReadSQL.Length == 0)
                    {
                        continue;
                    }

                    // Multiple keyValue query not supported (probably single key value used with standard properties, because of the type checking using Equeals method)
                    allPropModifArray = ReadPropertiesWithData(mDescrFieldName, keyField, keyValues, spec.ReadSQL, GetDbCommand());


                    object objVal = null;
                    try
                    {
                        objVal = (mEditorTypeClass.GetEditor(spec.EditorTypeName) as UITypeEditorDisplay).ToDisplayValue(allPropModifArray, mTypeMaker);
                        if (objVal is DeviceDataCollection)
                        {
                            SetPropValue(spec.Id, objVal as DeviceDataCollection);   
                        }
                        else
                        {
                            SetPropValue(spec.Id, objVal.ToString());
                        }

                        if (spec.ExtEditorData.ExtEditWritePropId != null)
                        {
                            // Для работы с подчиненными данными
                            string reqSubTable = spec.ExtEditorData.ExtEditWritePropId;
                            List<object[]> subTableData = ReadPropertiesWithData(mDescrFieldName, keyField, keyValues, reqSubTable, GetDbCommand());
                            List<UIDeviceData> deviceList = new List<UIDeviceData>();
                            for (int forDev = 0; forDev < subTableData.Count; forDev++)
                            {
                                // Reading stops at the first row with a null first column. Columns
                                // used are 0 for the index, 1 for the id and 2 for the name.
                                if (subTableData[forDev][0] is System.DBNull)
                                    break;
                                deviceList.Add(new UIDeviceData(Convert.ToInt32(subTableData[forDev][1]),
                                    Convert.ToInt32(subTableData[forDev][0]), subTableData[forDev][2].ToString()));
                            }
                            spec.SetDevList(deviceList.AsReadOnly());
                            addData.selectedFieldName = spec.Id;
                            ApplyTableData(addData);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (mLog.LogOn)
                        {
                            mLog.Write(string.Format(CultureInfo.InvariantCulture, TXT.T112, keyField, keyValues, ex));
                        }
                        // On any failure the property is blanked, so the rest of the group still
                        // loads.
                        SetPropValue(spec.Id, string.Empty);
                    }
                }
            }
        }

        private static List<object[]> ReadPropertiesWithData(string tableName, string keyField, IList<long> keyValues, string sqlCommand, IDbCommand comm)
        {
            string cmdText = sqlCommand;
            // Если в запросе на выборку есть строковые переменные - сначало заполняем их значения
            if (SqlCommandBuilder.IsStrOfParamType(sqlCommand) > 0)
            {
                IEnumerable<string> readSQLStrParams = SqlCommandBuilder.GetParamNames(cmdText);
                // Only keyValues[0] is used, so the list must not be empty.
                string queryForPrepareStrParams = SqlCommandBuilder.BuildSelectSQLCommand(tableName, string.Join(",", readSQLStrParams), string.Format(CultureInfo.InvariantCulture, SQLConsts.WherePanelIndex, keyField, keyValues[0]), string.Empty);
                List<object[]> stringParams = DBMgr.GetArray(comm, queryForPrepareStrParams);
                if (stringParams.Count == 0)
                    return null;
                SqlCommandBuilder.SetParams(ref cmdText, stringParams[0]);
            }
            return DBMgr.GetArray(comm, cmdText);
        }

        public void WritePropertyDataToDB(PropertySpec changedPropSpec, string keyField, IList<long> keyValues)
        {
            DeviceDataCollection exEdData = changedPropSpec.Value as DeviceDataCollection;
            if (exEdData == null)
                return;
            for (int i = 0; i < changedPropSpec.ExtEditorData.EditWriteSQL.Count; ++i)
            {
                TWriteSQLData sqlProp = changedPropSpec.ExtEditorData.EditWriteSQL[i];

                // Statements with no parameters are skipped and never executed.
                if (SqlCommandBuilder.IsStrOfParamType(sqlProp.editWriteSQL) <= 0)
                {
                    // Нет параметров, которые нужно заменить в запросе!
                    continue;
                }

                IList<string> writeSQLParams = SqlCommandBuilder.GetParamNames(sqlProp.editWriteSQL);
                for (int j = 0; j < keyValues.Count; ++j)
                {
                    // In this mode there is one write per key, not one per selected device.
                    if (!sqlProp.forEachSelected)
                    {
                        // Используется свойство кода (key), которое неизменяется изменением списка устройств
                        object[] param;
                        // Statements that use the key parameter, and empty selections, get only
                        // the key as their single parameter.
                        if (sqlProp.editWriteSQL.Contains(SQLConsts.KeyParamStr) || exEdData.Count == 0)
                        {
                            param = new object[1];
                            param[0] = keyValues[j];
                        }
                        else
                        {
                            param = new object[2];

                            // Parameter order follows the statement. If the first parameter names
                            // the main key field, the key comes first and the selected id second.
                            if ((mDescrFieldName + "." + keyField).Equals(writeSQLParams[0].ToString(), StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Скомбинированный sql запрос работает для обоих случаев, когда выбран в sql запросе для сохранения - ID первого или второго свойства 
                                param[0] = keyValues[j];
                                param[1] = exEdData[0].Id;
                            }
                            else
                            {
                                param[0] = exEdData[0].Id;
                                param[1] = keyValues[j];
                            }
                        }
                        string writeSQL = sqlProp.editWriteSQL;
                        SqlCommandBuilder.SetParams(ref writeSQL, param);
                        DBMgr.ModifyData(GetDbCommand(), writeSQL);

                    }
                    else
                    {
                        for (int k = 0; k < exEdData.Count; ++k)
                        {
                            // SelectSQL Value
                            object[] param;
                            if (sqlProp.editWriteSQL.Contains(SQLConsts.KeyParamStr))
                            {
                                param = new object[1];
                                param[0] = keyValues[j];
                            }
                            else
                            {
                                param = new object[writeSQLParams.Count];
                                // WriteSQL содержит два параметра - для записи и условия в точном порядке установленного при настройке
                                for (int l = 0; l < writeSQLParams.Count; ++l)
                                {
                                    // Each parameter that names the main key field takes the key.
                                    // Every other parameter takes the selected device id.
                                    param[l] = (mDescrFieldName + "." + keyField).Equals(writeSQLParams[l].ToString(), StringComparison.InvariantCultureIgnoreCase) // Если найдено поле key? записать ID устройств keyValues
                                        ? keyValues[j]
                                        : exEdData[k].Id; // В противном случае вставить SelectSQL value
                                }
                            }

                            string writeSQL = sqlProp.editWriteSQL;
                            SqlCommandBuilder.SetParams(ref writeSQL, param);

                            DBMgr.ModifyData(GetDbCommand(), writeSQL);
                        }
                    }
                }
            }
        }

        public void AddReletedRec(string keyField, int keyValue)
        {
            string tableName = GerPropertyMainTable();

            if (string.IsNullOrEmpty(tableName))
                return;

            IDictionary<string, object> record = mProps.GetDefaultsForDB();

            // Hi priority overlay!
            record[keyField] = keyValue;

            try
            {
                SqlCommandBuilder.PrepareInsertSQLCommand(GetDbCommand(), tableName, record);
                GetDbCommand().ExecuteNonQuery();
            }
            finally
            {
                // Parameters are cleared so the shared command stays reusable even if the insert
                // fails.
                GetDbCommand().Parameters.Clear();
            }
        }

        /// <summary>
        /// Default values to record
        /// </summary>
        /// <param name="recData">
        /// Record definition
        /// </param>
        /// <param name="keyValue">
        /// id number of the record (key)
        /// </param>
        public void AddReletedRecDefaultValue(TTreeDeviceData recData, int keyValue)
        {
            List<string> reqEditItems = new List<string>();

            mProps.CollectDefaultValueStrings(reqEditItems);

            AddReletedRecDefaultValue(reqEditItems, GetDbCommand(), recData, keyValue, 0);
        }

        /// <summary>
        ///  Fill record with default values 
        /// </summary>
        /// <param name="reqEditItems"></param>
        /// <param name="dbCommand"></param>
        /// <param name="recData"></param>
        /// <param name="keyValue"></param>
        /// <param name="indexValue"></param>
        private static void AddReletedRecDefaultValue(ICollection<string> reqEditItems, IDbCommand dbCommand, TTreeDeviceData recData, int keyValue, int indexValue)
        {
            char[] semicolon = new char[] { ';' };

            foreach (string readSQLStr in reqEditItems)
            {
                // Each entry is split on ';' into at most 100 statements. Each statement is run
                // separately.
                foreach (string prop in readSQLStr.Split(semicolon, 100))
                {
                    IList<string> readSQLParams = SqlCommandBuilder.GetParamNames(prop);

                    int counter = 0;
                    object[] sqlParameters = new object[readSQLParams.Count];
                    foreach (string param in readSQLParams)
                    {
                        // The key-parameter branch reads the id after the insert. The result is
                        // used as it comes back.
                        if (param.Contains(SQLConsts.KeyParamStr))
                        {
                            // Метод только для случая, когда id нельзя вычислить до записи 
                            sqlParameters[counter] = DBMgr.GetSingleValuesArray(dbCommand, string.Format(CultureInfo.InvariantCulture, SQLConsts.TimAppIDAtPanel, param, recData.PanelField, recData.PanelId))[0];
                        }
                        else if (param.Equals(recData.KeyField, StringComparison.InvariantCultureIgnoreCase))
                        {
                            sqlParameters[counter] = keyValue;
                        }
                        else if (param.Equals(recData.PanelField, StringComparison.InvariantCultureIgnoreCase))
                        {
                            sqlParameters[counter] = recData.PanelId;
                        }
                        else if (param.Equals(recData.IndexField, StringComparison.InvariantCultureIgnoreCase))
                        {
                            sqlParameters[counter] = indexValue;
                        }
                        // Parameters that match no known field stay null and are still passed on
                        // by position.
                        ++counter;
                    }
                    string preparedParamsCmd = prop;
                    SqlCommandBuilder.SetParams(ref preparedParamsCmd, sqlParameters);
                    DBMgr.ModifyData(dbCommand, preparedParamsCmd);
                }
            }
        }

        // range check обязательно нужно делать до этого метода, иначе этот метод может поймать ошибку одновременного обращения двух потоков к одному источнику данных.

        /// <summary>
        /// Performs adding to parent condition, real record adding and warning check
        /// </summary>
        /// <param name="recData">
        /// TreeDevice Data
        /// </param>
        /// <param name="sortFieldValue">
        /// New No value
        /// </param>
        /// <param name="extraName">
        /// Value to fill descriptive filed in TreeDevice Data
        /// </param>
        public int CreateNewRec(TTreeDeviceData recData, int sortFieldValue, string extraName = null, IDictionary<string, object> dataToSet = null)
        {
            // Id is -1 until the insert has run. Custom statements run before the insert therefore
            // see -1 in place of the key.
            DeviceItemData newItemRec = new DeviceItemData() { Id = -1, Index = sortFieldValue };

            List<DeviceItemData> newItemRecColl = new List<DeviceItemData>(1) { newItemRec };

            string[] previewSql;
            // The custom delete statements run before the new row is inserted. They use the
            // placeholder Id of -1 and the new Index.
            previewSql = mPropParser.GetDeviceCustomDelete(recData.DevType);
            if (previewSql != null)
            {
                ProcessCustomSql(newItemRecColl, recData, recData.PanelId, previewSql, GetDbCommand().Connection);
            }
            // Обработка транзакции должна быть вне вызова и функции CreateNewRec,
            // так как данная функция вызывается из разных мест в разных условиях

            List<string> reqEditItems = new List<string>();

            mProps.CollectDefaultValueStrings(reqEditItems);

            IDictionary<string, object> insertValues = this.mProps.GetDefaultsForDB();

            if (!string.IsNullOrEmpty(recData.DescrField))
            {
                // A description field given as "[a.b]" yields "a" from group 1. Without brackets
                // the raw field text is used.
                Match mt = Regex.Match(recData.DescrField ?? string.Empty, @"\[(.*?)(?:(?:\.)(.*?))\]");
                string descrField = mt.Success ? mt.Groups[1].Value.Trim() : recData.DescrField;

                // When no explicit data is supplied, a dotted name keeps only the part after the
                // first dot. For example, "Tbl.Name" becomes "Name".
                if (dataToSet == null)
                {
                    if (descrField.Contains("."))
                    {
                        descrField = descrField.Split(new char[] { '.' })[1];
                    }
                }
                
                // With no extraName the text is the default plus the sort value, for example
                // "Relay 5". A positive numeric extraName replaces the number. Any other extraName
                // is used as the text itself.
                string descrVal = extraName == null ? insertValues[descrField] + " " + sortFieldValue : 
                    int.TryParse(extraName, out int num) && num > 0 ? insertValues[descrField] + " " + num : extraName;

                // Limited field value to read it in summary table
                if (descrVal.Length > 16)
                {
                    descrVal = insertValues[descrField].ToString();
                    if (descrVal.Length > 16)
                    {
                        descrVal = descrVal.Substring(0, 16);
                    }
                }
                insertValues[descrField] = descrVal;
            }
            // Index and panel are written after the defaults so they override anything the
            // defaults held. dataToSet is applied last and overrides both.
            insertValues[recData.IndexField] = sortFieldValue;
            insertValues[recData.PanelField] = recData.PanelId;
            if (dataToSet != null)
            {
                foreach (var valuePair in dataToSet)
                {
                    insertValues[valuePair.Key] = valuePair.Value;
                }
            }

            try
            {
                SqlCommandBuilder.PrepareInsertSQLCommand(GetDbCommand(), recData.TableName, insertValues);
                GetDbCommand().ExecuteNonQuery();
            }
            finally
            {
                // Parameters are cleared even when the insert throws. This keeps the shared
                // command from carrying stale parameters into the next statement.
                GetDbCommand().Parameters.Clear();
            }

            int keyValue;
            {
                // The key comes from a last-insert-id query on the same command. Nothing may run
                // another insert between the insert above and this read.
                keyValue = Convert.ToInt32(DBMgr.GetSingleValuesArray(GetDbCommand(), SQLConsts.ConstLastInsertId)[0]);
                // Internal instrument class initialization by using of DB methods only
                AddReletedRecDefaultValue(reqEditItems, GetDbCommand(), recData, keyValue, sortFieldValue);

                // Дополнительные функции заполнения таблиц по умолчанию
                // Операция записи выполняется внутри откытого соединения.

                if (dataToSet == null)
                {
                    // The after-change callback is skipped when the caller supplied explicit data.
                    mAfterDataChangedFun?.Invoke(recData, sortFieldValue, GetDbCommand());
                }

                // User custom values to DB
                string[] devSql = mPropParser.GetDeviceCustomInsert(recData.DevType);
                if (devSql != null)
                {
                    // The Id of the shared item is updated in place. The custom insert statements
                    // therefore see the real key, unlike the delete statements run earlier.
                    newItemRec.Id = keyValue;
                    ProcessCustomSql(newItemRecColl, recData, recData.PanelId, devSql, GetDbCommand().Connection);
                }

                return keyValue;
            }
        }

        /// <summary>
        /// Method to perform full simulation of new record creation procedure without data write
        /// </summary>
        /// <param name="recData">
        /// TreeDevice Data
        /// </param>
        /// <returns>
        /// Desription to check
        /// </returns>
        public string GetDefaultName(TTreeDeviceData recData)
        {
            IDictionary<string, object> insertValues = this.mProps.GetDefaultsForDB();
            Match mt = Regex.Match(recData.DescrField ?? string.Empty, @"\[(.*?)(?:(?:\.)(.*?))\]");
            string descrField = mt.Success ? mt.Groups[1].Value.Trim() : recData.DescrField;

            // This throws when the description field is missing from the defaults.
            return insertValues[descrField].ToString();
        }

        /// <summary>
        /// Performs range checking and custom device method call to create new record on panel
        /// </summary>
        /// <param name="addingType">
        /// string name = null - Запрашивать имя, string name != null - назвать name
        /// </param>
        /// <param name="nodeData">
        /// device summary on panel
        /// </param>
        /// <param name="firstNew">
        /// Out parameter, first position which was added
        /// </param>
        /// <returns>
        /// Success code, addition name, first position which was added or error
        /// </returns>
        public ERangeChecking AddNewRec(TAddType addingType, TTreeDeviceData nodeData, out int firstNew, out List<int> itemAddedIds, IDictionary<string, object> dataToSet = null)
        {
            itemAddedIds = new List<int>();

            // Здесь же нужно блокировать и панель, так как эта функция должна использоваться в нескольких потоках.
            switch (addingType.addType)
            {
                // Определить первую свободную позицию для добавляемого устройства
                // Прочитать конфигурацию по этому устройству с панельки, чтобы определить сколько мест оно занимает
                // Проверить вместится ли столько мест
                // Записать данное устройство

                case ENewRec.nrFirst:
                    {
                        ERangeChecking res = GetFirstFreePosition(nodeData, mPanelId, out firstNew);
                        if (res != ERangeChecking.rcOK)
                            return res;
                        itemAddedIds.Add(CreateNewRec(nodeData, firstNew, addingType.fileName, dataToSet));
                        return ERangeChecking.rcOK;
                    }
                case ENewRec.nrAtPos:
                    if (!IsPositionFree(nodeData.DevType, nodeData.IndexField, addingType.fromRange))
                    {
                        firstNew = -1;
                        return ERangeChecking.rcOutOf;
                    }

                    // A position can lie within the allowed range and still already hold a row.
                    // This is reported as in use, separately from out of range.
                    if (PrepareIndexes(nodeData, GetDbCommand()).Contains(addingType.fromRange))
                    {
                        firstNew = -1;
                        return ERangeChecking.rcInUse;
                    }

                    itemAddedIds.Add(this.CreateNewRec(nodeData, addingType.fromRange, addingType.fileName, dataToSet));
                    firstNew = addingType.fromRange;
                    return ERangeChecking.rcOK;
                case ENewRec.nrRange:
                    if (!IsRangeFree(nodeData.DevType, nodeData.IndexField, addingType.fromRange, addingType.toRange))
                    {
                        firstNew = -1;
                        return ERangeChecking.rcOutOf;
                    }
                    int firstAddedRow = -1;
                    int numOfRowsAdded = 0;
                    {
                        int maxcount = mPropParser.GetDeviceMaxRecords(nodeData.DevType);

                        // Busy indexes are read once before the loop. Rows added inside the loop
                        // are counted through numOfRowsAdded, not by re-reading.
                        HashSet<int> array = PrepareIndexes(nodeData, GetDbCommand());
                        for (int i = addingType.fromRange; i <= addingType.toRange; ++i)
                        {
                            if (!array.Contains(i))
                            {
                                // A limit of -1 means unlimited. Otherwise adding stops before
                                // existing plus new rows would pass the limit. With 3 existing rows
                                // and a limit of 5, at most two are added; with 5, none.
                                if (maxcount > -1 && array.Count + numOfRowsAdded >= maxcount)
                                    break;

                                int addedId = CreateNewRec(nodeData, i, addingType.fileName, dataToSet);
                                itemAddedIds.Add(addedId);

                                ++numOfRowsAdded;

                                // For devices, which may be added only one time 
                                firstAddedRow = i;
                            }
                        }
                        // If every position in the range is already taken, or the device already
                        // holds its limit of rows, nothing is added and the result is rcNotDef.
                        if (firstAddedRow != -1)
                        {
                            firstNew = firstAddedRow;
                            return ERangeChecking.rcOK;
                        }
                        firstNew = -1;
                        return ERangeChecking.rcNotDef;
                    }
                default:
                    firstNew = -1;
                    return ERangeChecking.rcNotDef;
            }
        }

        private static HashSet<int> PrepareIndexes(TTreeDeviceData data, IDbCommand comm)
        {
            string sql = SqlCommandBuilder.BuildSelectSQLCommand(data.TableName, data.IndexField, string.Format(CultureInfo.InvariantCulture, SQLConsts.WherePanelIDInvariant,
            data.PanelField, data.PanelId), data.IndexField);
            List<object[]> PanelIndexes = DBMgr.GetArray(comm, sql);
            HashSet<int> _PanelIndexes = new HashSet<int>();
            for (int i = 0; i < PanelIndexes.Count; ++i)
            {
                // A direct cast is used, so the index column must come back as a boxed int.
                _PanelIndexes.Add(((int)PanelIndexes[i][0]));
            }           
            return _PanelIndexes;
        }

        public void DeleteRecord(ICollection<DeviceItemData> selectedDevices, TTreeDeviceData deviceData, string extraTableName)
        {
            // Определение кастомной команды для удаления записи устройства
            string[] previewSql = mPropParser.GetDeviceCustomDelete(deviceData.DevType);

            // When custom delete statements exist they replace the standard delete entirely. The
            // method returns before the per-row delete.
            if (previewSql != null)
            {
                ProcessCustomSql(selectedDevices, deviceData, mPanelId, previewSql, GetDbCommand().Connection);
                return;
            }

            foreach (DeviceItemData itemIdVal in selectedDevices)
            {
                string tableName = extraTableName ?? deviceData.TableName;

                // Формирование команды удаления записи устройства
                string fieldToDel = extraTableName == null 
                    ? string.Format(CultureInfo.InvariantCulture, SQLConsts.StandardDeviceQuery, deviceData.KeyField, itemIdVal.Id, deviceData.PanelField, mPanelId)
                    : string.Format(CultureInfo.InvariantCulture, SQLConsts.WherekeyFieldEqualsIDO, deviceData.KeyField, itemIdVal.Id);
                string sql = SqlCommandBuilder.BuildDeleteSQLCommand(tableName, fieldToDel);

                DBMgr.ModifyData(GetDbCommand(), sql);

                mAfterDataChangedFun?.Invoke(deviceData, itemIdVal.Index, GetDbCommand());
            }
        }

        // Метод вызывается только из  CreateNewRec и DeleteRecord,
        // Для осуществления кастомизированной записи в таблицы базы данных, при добавлении или удалении устройства
        /// <param name="selectedDevices">
        /// datastructures to write
        /// </param>
        /// <param name="customSql">
        /// custom Sql queries to transform into commands
        /// </param>
        /// <param name="conn"> 
        /// Мы находимся в активной области соединения, поэтому создаем транзакцию
        /// </param>
        private void ProcessCustomSql(ICollection<DeviceItemData> selectedDevices, TTreeDeviceData deviceInfo, int panelId, string[] customSql, IDbConnection conn)
        {
            // Every custom statement for every selected device, and each after-change callback,
            // runs in one transaction. A throw before Commit leaves the transaction uncommitted,
            // so none of this batch is kept.
            using (IDbTransaction transaction = conn.BeginTransaction())
            {
                // Placeholders are the field names wrapped in the parameter separator on both
                // sides. A plain text Replace substitutes every occurrence in each statement.
                string keyField = SQLConsts.SQLParametrSeparator + deviceInfo.KeyField + SQLConsts.SQLParametrSeparator;
                string idIndex = SQLConsts.SQLParametrSeparator + deviceInfo.IndexField + SQLConsts.SQLParametrSeparator;
                string panelIndex = SQLConsts.SQLParametrSeparator + deviceInfo.PanelField + SQLConsts.SQLParametrSeparator;

                foreach (DeviceItemData pair in selectedDevices)
                {
                    foreach (string custSql in customSql)
                    {
                        string query = custSql.Replace(keyField, pair.Id.ToString())
                            .Replace(idIndex, pair.Index.ToString())
                            .Replace(panelIndex, panelId.ToString(CultureInfo.InvariantCulture));
                        using (IDbCommand command = conn.CreateCommand())
                        {
                            command.Transaction = transaction;
                            command.CommandText = query;
                            command.ExecuteNonQuery();
                        }
                    }

                    // The callback gets its own command bound to the same transaction. Its writes
                    // are committed or dropped together with the custom statements.
                    if (mAfterDataChangedFun != null)
                    {
                        using (IDbCommand command = conn.CreateCommand())
                        {
                            command.Transaction = transaction;
                            mAfterDataChangedFun(deviceInfo, pair.Index, command);
                        }
                    }
                }
                // Commit runs only after all devices are processed. A throw in any statement skips
                // it and leaves the whole batch uncommitted.
                transaction.Commit();
            }
        }


        public object Clone()
        {
            // The clone shares the command, the parser and the callbacks. It starts with an empty
            // property bag and copies only the Tag.
            return new PropertyBuilder(mLog, mPropParser, mTypeMaker, GetDbCommand(), mPanelId, mGetTextFun, mEditorTypeClass, mAfterDataChangedFun)
            { Tag = mProps.Tag };
        }
    }
}
