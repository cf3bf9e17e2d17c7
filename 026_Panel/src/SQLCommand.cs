using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Classic.Panel;
using Classic.Panel.Connection;
using Classic.Utilities;
using Ace;

/// <summary>
/// Запись в журнал
/// </summary>
internal sealed class CommandRunner
{
    /// <summary>Фильтры опроса устройств</summary>
    private List<DeviceQuery> filters;
    /// <summary>Ключ словаря - имя секции (Insert/Update),
    /// значение - список SQL команд этой секции</summary>
    private readonly Dictionary<string, List<SQLCommand>> commands;
    /// <summary>Название параметра пакета</summary>
    private readonly string countParameter;
    /// <summary>Название свойства из пакета</summary>
    private readonly string propertyName;
    /// <summary>Тип устройства</summary>
    private readonly string deviceType;
    /// <summary>Ошибки</summary>
    internal List<ConfigEntry> ArgumentDefinitions;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="node">Узел</param>
    /// <param name="deviceType">Тип устройства</param>
    public CommandRunner(XmlNode node, string deviceType)
    {
        // deviceType is stored before any section is read because GetIndex later compares it
        // ordinally against the literal values "BK" and "Riser".
        this.deviceType = deviceType;
        this.filters = new List<DeviceQuery>();
        this.commands = new Dictionary<string, List<SQLCommand>>();
        this.ArgumentDefinitions = new List<ConfigEntry>();

        // считываем параметры записи в журнал
        foreach (XmlNode subNode in node.ChildNodes)
        {
            // Children are dispatched by element name, and any name not listed below aborts
            // construction, so a new section type must be added here before it can appear in the
            // XML.
            switch (subNode.Name)
            {
                case "Filter":
                    this.filters.Add(new DeviceQuery(subNode));
                    break;
                case "Property":
                    // Both attributes are required; a missing attribute makes Attributes[...] null
                    // and the access throws. A later "Property" node overwrites the values of an
                    // earlier one.
                    this.countParameter = subNode.Attributes["Parameter"].Value;
                    this.propertyName = subNode.Attributes["Name"].Value;

                    break;
                case "Error":
                    this.ArgumentDefinitions.Add(new ConfigEntry(subNode));
                    break;
                case "Insert":
                case "Update":
                    List<SQLCommand> commands;
                    // Several Insert or Update nodes accumulate into one list per section name, in
                    // document order, which is the order they run in later.
                    if (this.commands.ContainsKey(subNode.Name))
                    {
                        commands = this.commands[subNode.Name];
                    }
                    else
                    {
                        commands = new List<SQLCommand>();
                        this.commands.Add(subNode.Name, commands);
                    }
                    commands.Add(new SQLCommand(subNode));
                    break;
                default:
                    throw new Exception("Неизвестная секция записи в журнал: " + subNode.Name);
            }
        }
    }

    /// <summary>
    /// Записываем в журнал для одного контроллера
    /// </summary>
    /// <param name="deviceCommand">Команда к базе данных</param>
    /// <param name="prepareData">Подготовка данных</param>
    /// <param name="panelId">Подключение к контроллеру</param>
    /// <param name="tableData">Информация из стандартных параметров</param>
    /// <param name="beginIndex">Начальный индекс</param>
    /// <param name="endIndex">Конечный индекс</param>
    /// <param name="progressIndicator">Индикатор прогресса</param>
    /// <param name="getTranslation">Делегат для перевода строки</param>
    /// <param name="context">Итератор индексов</param>
    public void Execute(IDbCommand deviceCommand, PrepareData prepareData, ClassicConnection panelId, Dictionary<string, object> tableData, int beginIndex, int endIndex, UdPluginApi.Utilities.IUdProgressIndicator progressIndicator, Func<string, string> getTranslation, ZalvaRel.IntegerIterator context)
    {
        // Части устройств и пакетов (Partd) в которых возникла ошибка
        // Первый параметр - партия (Partd), второй - часть
        Dictionary<int, Dictionary<string, IMessage>> errorMsg = new Dictionary<int, Dictionary<string, IMessage>>();

        //параметры, которые считаем из таблицы
        int partdCount = (int)tableData[countParameter];

        // tableData must contain countParameter, "DataCount" and "ParamErrorType" as boxed ints; a
        // missing key throws KeyNotFoundException and a value of another type throws
        // InvalidCastException on the unbox.
        int dataCountIdx = (int)tableData["DataCount"];
        int errorTypeIdx = (int)tableData["ParamErrorType"];

        int realStartCount;
        int realFinishCount;

        // The filters query the computed range, but the loop below walks beginIndex..endIndex. For
        // BK and Riser the two ranges differ, so errors keyed outside beginIndex..endIndex are
        // never written.
        GetIndex(beginIndex, endIndex, out realStartCount, out realFinishCount, partdCount);

        //применяем к панели фильтры.
        foreach (DeviceQuery filter in this.filters)
        {
            // Every filter is applied in order and their results are merged into one pool, so a
            // later filter's message for the same device and message id replaces the earlier one.
            var applyFilter = filter.QueryDevice(panelId, partdCount, propertyName, tableData, DeviceQuery.DeviceKind.MissingPartd, realStartCount, realFinishCount, 0, true, progressIndicator, getTranslation, context);

            //сохраняет ошибки
            foreach (int key in applyFilter.Keys)
            {
                this.SaveError(errorMsg, key, applyFilter[key]);
            }
        }

        // Цикл по всем партиям
        for (int i = beginIndex; i <= endIndex; i++)
        {
            //определяем, есть ли ошибки, если ошибки не зафиксированы , то добавляется в журнал строка без ошибки.
            if (!errorMsg.ContainsKey(i))
            {
                this.WriteNoErrors(deviceCommand, i, errorTypeIdx);
                continue;
            }

            // messages[0] and messages[1] are passed as the parameter names and the values, the
            // same pair shape that WriteNoErrors builds by hand.
            var messages = prepareData.CreateDataFromMessage(panelId.GetPocketCipher(), errorMsg[i]);
            if (this.commands.ContainsKey("Insert"))
            {
                foreach (SQLCommand command in this.commands["Insert"])
                {
                    command.ExecuteCommand(deviceCommand, messages[0], messages[1], errorTypeIdx);
                }
            }
        }
    }

    /// <summary>
    /// Записывает в базу в таблицу вывод об проверке без ошибок.
    /// </summary>
    /// <param name="deviceCommand">Команда к базе данных</param>
    /// <param name="deviceNumber">Индекс устройства</param>
    /// <param name="errorTypeIdx">Индекс параметра со значением ошибки</param>
    private void WriteNoErrors(IDbCommand deviceCommand, int deviceNumber, int errorTypeIdx)
    {
        // With no Update section configured, fault-free devices leave no row at all.
        if (!this.commands.ContainsKey("Update"))
        {
            return;
        }
        foreach (SQLCommand command in this.commands["Update"])
        {
            // Each Update command gets a single parameter, "@deviceNumber"; the error-type index
            // goes into the separate last argument.
            command.ExecuteCommand(deviceCommand, new object[] { "@deviceNumber" }, new object[] { deviceNumber }, errorTypeIdx);
        }
    }

    /// <summary>
    /// Добавляет сообщения в общий пул найденных ошибок
    /// </summary>
    /// <param name="errorMsg">Общий пул найденных ошибок в узле</param>
    /// <param name="deviceNumber">Индекс записи в таблице</param>
    /// <param name="msg">Сообщение</param> 
    private void SaveError(Dictionary<int, Dictionary<string, IMessage>> errorMsg, int deviceNumber, IMessage msg)
    {
        // The outer key is the device number and the inner key is the message id, so one device
        // keeps at most one message per id.
        if (!errorMsg.ContainsKey(deviceNumber))
        {
            errorMsg.Add(deviceNumber, new Dictionary<string, IMessage>());
        }

        Dictionary<string, IMessage> lastErrors = errorMsg[deviceNumber];

        // A repeated id replaces the stored message, so the last filter to report a given message
        // wins.
        if (!lastErrors.ContainsKey(msg.Info.Id))
        {
            lastErrors.Add(msg.Info.Id, msg);
            return;
        }
        lastErrors[msg.Info.Id] = msg;
    }

    /// <summary>
    /// Возвращает начальный и конечный индексы устройств, для которых выполняется проверка
    /// </summary>
    /// <param name="beginIndex">Начальный индекс</param>
    /// <param name="endIndex">Конечный индекс</param>
    /// <param name="realStartCount">Начальный индекс проверки</param>
    /// <param name="realFinishCount">Конечный индекс проверки</param>
    /// <param name="count">Количество из стандартных параметров</param>
    private void GetIndex(int beginIndex, int endIndex, out int realStartCount, out int realFinishCount, int count)
    {
        // For BK and Riser the passed bounds are ignored and a block of four indices is derived
        // from count. For count 3 the start is (3-1)*4+17 = 25 and the finish is 3*4+16 = 28.
        if (String.CompareOrdinal(this.deviceType, "BK") == 0 || String.CompareOrdinal(this.deviceType, "Riser") == 0)
        {
            realStartCount = (count - 1)*4 + 17;
            realFinishCount = count*4 + 16;
        }
        else
        {
            realStartCount = beginIndex;
            realFinishCount = endIndex;
        }
    }
}

/// <summary>
/// Проверка связи
/// </summary>
internal sealed class ConnectionProbe2
{
    /// <summary>Объект который при необходимости записывает в файл информацию об ошибках проверки</summary>     
    private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
    /// <summary>Подключение к контроллеру</summary>
    private readonly ClassicConnection connection;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="failureLog">Объект который при необходимости записывает в файл информацию об ошибках проверки</param>
    /// <param name="panel">Подключение к контроллеру</param>
    internal ConnectionProbe2(UdPluginApi.Utilities.IUdFailureLog failureLog, IPanelConnection panel)
    {
        this.failureLog = failureLog;
        // The hard cast throws InvalidCastException when the connection is not a
        // ClassicConnection, and that happens before Ping's try block.
        this.connection = (ClassicConnection)panel;
    }

    /// <summary>
    /// Проверка связи
    /// </summary>
    /// <param name="failureLog">Объект который при необходимости записывает в файл информацию об ошибках проверки</param>
    /// <param name="panel">Подключение к контроллеру</param>
    /// <returns>результат проверки связи</returns>
    public static bool TryPing(UdPluginApi.Utilities.IUdFailureLog failureLog, IPanelConnection panel)
    {
        ConnectionProbe2 master = new ConnectionProbe2(failureLog, panel);
        return master.Ping();
    }

    /// <summary>
    /// Проверка связи
    /// </summary>
    /// <returns>результат проверки связи</returns>
    public bool Ping()
    {
        // Any exception counts as an unreachable link. The details are recorded only when the
        // failure log is enabled; otherwise the method just returns false.
        try
        {
            // Проверка связи - отправляем запрос
            // Запрос, проверки связи
            IMessage pingMsg = connection.CreateMessage("msg_get_connected_status");
            pingMsg.SetProperty("UDK", 0, 16);
            // The reply content is not examined. Success means only that ExecuteMessage returned
            // without throwing.
            connection.ExecuteMessage(pingMsg);
            return true;
        }
        catch (Exception e)
        {
            if (this.failureLog.LogOn)
            {
                this.failureLog.Write($"Error PingCommand: {e}");
            }
            return false;
        }
    }
}

/// <summary>
/// Контекст выполнения проверки
/// </summary>
internal sealed class ExecutionContext
{
    /// <summary>Объект который при необходимости записывает в файл информацию об ошибках проверки</summary>
    private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
    /// <summary>Соединения с базой данных</summary>
    private IDbConnection connection;
    /// <summary>Индикатор прогресса проверки</summary>
    private UdPluginApi.Utilities.IUdProgressIndicator progressIndicator;
    /// <summary>Подключение к контроллеру</summary>
    private ClassicConnection classicConnection;
    /// <summary>Интервал опроса</summary>
    private int pollInterval;
    /// <summary>Делегат для перевода строки</summary>
    private Func<string, string> nameResolver;
    /// <summary>Значения стандартных параметров</summary>
    private Dictionary<string, Object> parameterValues;
    /// <summary>Установленные в систему устройства</summary>
    private Dictionary<string, IUnitDevice> devices;
    /// <summary>Итераторы, ожидающие обработки</summary>
    private KeyValuePair<string, ZalvaRel.IntegerIterator>[] pendingIterators;
    /// <summary>Обработанные итераторы</summary>
    private KeyValuePair<string, ZalvaRel.IntegerIterator>[] completedIterators;
    /// <summary>Итератор индексов</summary>
    private ZalvaRel.IntegerIterator iterator;
    /// <summary>Была ли вызвана отмена проверки</summary>
    private bool cancelled;
    /// <summary>Флаг повтора</summary>
    private bool repeating;
    /// <summary>Текущий индекс</summary>
    private int currentIndex;
    /// <summary>Флаг пропуска ошибок</summary>
    private bool skipErrors;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="failureLog">Объект который при необходимости записывает в файл информацию об ошибках проверки</param>
    internal ExecutionContext(UdPluginApi.Utilities.IUdFailureLog failureLog)
    {
        this.failureLog = failureLog;
    }

    /// <summary>Журнал ошибок проверки</summary>
    internal UdPluginApi.Utilities.IUdFailureLog GetFailureLog()
    {
        return this.failureLog;
    }

    /// <summary>Соединения с базой данных</summary>
    internal IDbConnection GetConnection()
    {
        return this.connection;
    }

    internal void SetConnection(IDbConnection value)
    {
        this.connection = value;
    }

    /// <summary>Индикатор прогресса проверки</summary>
    internal UdPluginApi.Utilities.IUdProgressIndicator GetProgressIndicator()
    {
        return this.progressIndicator;
    }

    internal void SetProgressIndicator(UdPluginApi.Utilities.IUdProgressIndicator value)
    {
        this.progressIndicator = value;
    }

    /// <summary>Подключение к контроллеру</summary>
    internal ClassicConnection GetClassicConnection()
    {
        return this.classicConnection;
    }

    internal void SetClassicConnection(ClassicConnection value)
    {
        this.classicConnection = value;
    }

    /// <summary>Интервал опроса</summary>
    internal int GetPollInterval()
    {
        return this.pollInterval;
    }

    internal void SetPollInterval(int value)
    {
        this.pollInterval = value;
    }

    /// <summary>Делегат для перевода строки</summary>
    internal Func<string, string> GetNameResolver()
    {
        return this.nameResolver;
    }

    internal void SetNameResolver(Func<string, string> value)
    {
        this.nameResolver = value;
    }

    /// <summary>Значения стандартных параметров</summary>
    internal Dictionary<string, Object> GetParameterValues()
    {
        return this.parameterValues;
    }

    internal void SetParameterValues(Dictionary<string, Object> value)
    {
        this.parameterValues = value;
    }

    /// <summary>Установленные в систему устройства</summary>
    internal Dictionary<string, IUnitDevice> GetDevices()
    {
        return this.devices;
    }

    internal void SetDevices(Dictionary<string, IUnitDevice> value)
    {
        this.devices = value;
    }

    /// <summary>Итераторы, ожидающие обработки</summary>
    internal KeyValuePair<string, ZalvaRel.IntegerIterator>[] GetPendingIterators()
    {
        return this.pendingIterators;
    }

    internal void SetPendingIterators(KeyValuePair<string, ZalvaRel.IntegerIterator>[] value)
    {
        this.pendingIterators = value;
    }

    /// <summary>Обработанные итераторы</summary>
    internal KeyValuePair<string, ZalvaRel.IntegerIterator>[] GetCompletedIterators()
    {
        return this.completedIterators;
    }

    internal void SetCompletedIterators(KeyValuePair<string, ZalvaRel.IntegerIterator>[] value)
    {
        this.completedIterators = value;
    }

    /// <summary>Итератор индексов</summary>
    internal ZalvaRel.IntegerIterator GetIterator()
    {
        return this.iterator;
    }

    internal void SetIterator(ZalvaRel.IntegerIterator value)
    {
        this.iterator = value;
    }

    /// <summary>Была ли вызвана отмена проверки</summary>
    internal bool IsCancelled()
    {
        return this.cancelled;
    }

    internal void SetCancelled(bool value)
    {
        this.cancelled = value;
    }

    /// <summary>Флаг повтора</summary>
    internal bool IsRepeating()
    {
        return this.repeating;
    }

    internal void SetRepeating(bool value)
    {
        this.repeating = value;
    }

    /// <summary>Текущий индекс</summary>
    internal int GetCurrentIndex()
    {
        return this.currentIndex;
    }

    internal void SetCurrentIndex(int value)
    {
        this.currentIndex = value;
    }

    /// <summary>Флаг пропуска ошибок</summary>
    internal bool IsSkipErrors()
    {
        return this.skipErrors;
    }

    internal void SetSkipErrors(bool value)
    {
        this.skipErrors = value;
    }

    /// <summary>
    /// Клонирует объект
    /// </summary>
    /// <returns>Клон объекта</returns>
    internal ExecutionContext Clone()
    {
        // This is a shallow copy: the connections, dictionaries, iterator arrays and progress
        // indicator are shared with the source, so a change inside one of them shows in both
        // contexts.
        ExecutionContext loader = new ExecutionContext(this.GetFailureLog());
        loader.SetClassicConnection(this.GetClassicConnection());
        loader.SetParameterValues(this.GetParameterValues());
        loader.SetConnection(this.GetConnection());
        loader.SetPendingIterators(this.GetPendingIterators());
        loader.SetRepeating(this.IsRepeating());
        loader.SetCancelled(this.IsCancelled());
        loader.SetNameResolver(this.GetNameResolver());
        loader.SetCurrentIndex(this.GetCurrentIndex());
        loader.SetPollInterval(this.GetPollInterval());
        loader.SetProgressIndicator(this.GetProgressIndicator());
        loader.SetIterator(this.GetIterator());
        loader.SetSkipErrors(this.IsSkipErrors());
        loader.SetDevices(this.GetDevices());
        loader.SetCompletedIterators(this.GetCompletedIterators());
        return loader;
    }
}

/// <summary>
/// Информация о соединении
/// </summary>
internal sealed class BooleanPropertyMap : MessageDispatcherBase
{
    /// <summary>
    /// Конструктор
    /// </summary>
    public BooleanPropertyMap() { }

    internal override MessageKind GetMessageKind()
    {
        return MessageKind.DeviceInfo;
    }

    internal override string GetMessageType()
    {
        return "msg_get_version";
    }

    internal override string GetReplyId()
    {
        return StringResolver.ResolveString(-296944660);
    }

    internal override string GetDisplayName()
    {
        return ResourceStrings.GetLocalizedText29();
    }

    internal override string GetAddressProperty()
    {
        return StringResolver.ResolveString(-296950048);
    }

    internal override string GetSequenceProperty()
    {
        return StringResolver.ResolveString(-296950048);
    }

    internal override void RegisterProperties()
    {
        propertyNames.Add(StringResolver.ResolveString(-296944653), StringResolver.ResolveString(-296944673));
        propertyNames.Add(StringResolver.ResolveString(-296944850), StringResolver.ResolveString(-296944842));
        propertyNames.Add(StringResolver.ResolveString(-296944891), StringResolver.ResolveString(-296944877));
    }


    internal override Dictionary<string, bool> ReadFlags(IMessage msg)
    {
        var result = new Dictionary<string, bool>();

        // propertyNames is filled by RegisterProperties; when it is null the result is an empty
        // dictionary instead of an exception.
        if (propertyNames != null)
        {
            foreach (var pair in propertyNames)
            {
                // Each flag is read from record 1 of the message. A duplicate key in propertyNames
                // makes result.Add throw.
                result.Add(pair.Key, (bool)msg.GetProperty(pair.Value, 1, typeof(bool)));
            }
        }
        return result;
    }
}

/// <summary>
/// Источник данных панели
/// </summary>
internal sealed class ClassicPanelSource : MessageBuffer
{
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="panel">Подключение к контроллеру</param>
    internal ClassicPanelSource(ClassicConnection panel) : base(panel) {}
    /// <summary>
    /// The snapshot and fetch request ids differ only by the "is_" prefix; they are supplied to the
    /// MessageBuffer base class.
    /// </summary>
    protected override string GetSnapshotRequest() => "is_Integrity" ;

    protected override string GetFetchRequest() => "Integrity";

    protected override string GetSnapshotId() => StringResolver.ResolveString(-296958394);

    protected override string GetItemId() => StringResolver.ResolveString(-296959581);
}
