using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

using Classic.Panel;
using Ace;

/// <summary>
/// Опрос устройств и запись результатов в базу
/// </summary>
internal sealed class DevicePollRunner
{
    #region Свойства
    /// <summary>
    /// Идентификатор типа устройства
    /// </summary>
    private readonly string _deviceId;

    /// <summary>
    /// Команды вставки
    /// </summary>
    private readonly Dictionary<string, List<SQLCommand>> _inserts;

    /// <summary>
    /// Разметка
    /// </summary>
    private readonly List<DeviceQuery> markup;

    /// <summary>
    /// Свойства
    /// </summary>
    private readonly ResultWriter property;
    #endregion

    /// <summary>
    /// Конструктор
    /// </summary>
    public DevicePollRunner(XmlNode node)
    {

        // The device type comes from the parent node's Parameter attribute and is required. When
        // no menu name is found, the raw type is used as the id.
        string deviceType = node.ParentNode.Attributes["Parameter"].Value;
        this._deviceId = Classic.Utilities.Configuration.PanelModelData.GetMenuNameForDevType(deviceType) ?? deviceType;
        this.markup = new List<DeviceQuery>();
        this._inserts = new Dictionary<string, List<SQLCommand>>();
        this.property = null;

        foreach (XmlNode childNode in node.ChildNodes)
        {
            switch (childNode.Name)
            {
                case "Filter":
                    this.markup.Add(new DeviceQuery(childNode));
                    break;
                case "Insert":
                case "Update":
                    List<SQLCommand> inserts;
                    if (this._inserts.ContainsKey(childNode.Name))
                    {
                        inserts = this._inserts[childNode.Name];
                    }
                    else
                    {
                        inserts = new List<SQLCommand>();
                        this._inserts.Add(childNode.Name, inserts);
                    }
                    inserts.Add(new SQLCommand(childNode));
                    break;
                default:
                    // Child names other than the ones handled here are ignored silently. Only the
                    // last matching node is kept in property.
                    if (childNode.Name == StringResolver.ResolveString(-296957169))
                    {
                        this.property = new ResultWriter(childNode);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Чтение локального набора данных
    /// </summary>
    /// <param name="context">Контекст выполнения проверки</param>
    /// <returns>Найденные сообщения по номерам устройств</returns>
    internal Dictionary< int, Dictionary<string, IMessage> > CollectMessages( ExecutionContext context )
    {
        Dictionary< int, Dictionary<string, IMessage> > resultErrors = new Dictionary< int, Dictionary<string, IMessage> >();
        //применяем к панели фильтры.
        foreach (var localMarkup in this.markup)
        {
            var localResult = localMarkup.QueryRanges(context);

            //сохраняет ошибки
            foreach (var key in localResult.Keys)
            {
                this.SaveError(resultErrors, key, localResult[key]);
            }
        }
        return resultErrors;
    }

    /// <summary>
    /// Чтение и сохранение данных в таблицу.
    /// </summary>
    /// <param name="panel">Шифратор пакетов</param>
    /// <param name="deviceCommand">Команда к базе данных</param>
    /// <param name="prepareData">Подготовка данных</param>
    /// <param name="context">Контекст выполнения проверки</param>
    public void Run(UdPluginApi.Utilities.IUdPocketCipher panel, IDbCommand deviceCommand, PrepareData prepareData, ExecutionContext context)
    {

        // Части устройств (Partd) в которых возникла ошибка
        Dictionary<int, Dictionary<string, IMessage> > errorMsg = new Dictionary<int, Dictionary<string, IMessage> >();

        //применяем к панели фильтры.
        foreach (var localMarkup in this.markup)
        {
            var localResult = localMarkup.QueryRanges(context);

            //сохраняет в общий пул всех ошибок проверки конкретного устройства
            foreach (var key in localResult.Keys)
            {
                this.SaveError(errorMsg, key, localResult[key]);
            }
        }

        //буфер на вывод ошибки.
        Dictionary<string, IMessage> resultErrors;

        var progressValue = 0;

        // Цикл по всем записям
        var totalCount = context.GetIterator().TotalCount;

        //Номера устройств, для которых выполняется проверка 

        var iterator = context.GetIterator();

        // A device number the iterator yields more than once is written again each time.
        foreach (var filterValue in from filterValue in iterator select filterValue)
        {
            if (context.IsCancelled() == false)
            {
                try
                {
                    // The progress indicator signals cancellation by throwing
                    // OperationCanceledException. That is turned into a warning, Finish is called,
                    // and a generic Exception ends Run.
                    context.GetProgressIndicator().Progress(
                        (int)(((float)(progressValue++) / totalCount) * 100.0f),
                        null);
                }
                catch (OperationCanceledException)
                {
                    context.GetProgressIndicator().Warn(string.Empty, new Exception(ResourceStrings.GetLocalizedText32()));
                    context.GetProgressIndicator().Finish();
                    throw new Exception(ResourceStrings.GetLocalizedText32());
                }
            }

            if (!errorMsg.ContainsKey(filterValue))
            {
                //нет ошибок, пишем просто информацию.
                this.WriteNoErrors(deviceCommand, filterValue, context.GetPollInterval());
            }
            else
            {
                //сохраняем найденные ошибки
                resultErrors = errorMsg[filterValue];
                foreach (var key in resultErrors.Keys)
                {
                    var msg = resultErrors[key];
                    // Only the first invalid message per device is reported. The rows are still
                    // written afterwards.
                    if (msg.Valid == false)
                    {
                        var exeption = new ArgumentException("Неизвестный код ошибки");
                        exeption.Data.Add("invalid-msg-dump", Classic.Panel.Connection.MsgDiagnostics.DescribeInvalid(msg));
                        context.GetProgressIndicator().Warn(string.Empty, exeption);
                        break;
                    }
                }

                var record = prepareData.CreateDataFromMessage(panel, errorMsg[filterValue]);
                if (this._inserts.ContainsKey("Insert"))
                {
                    var i = 0;
                    foreach (var command in this._inserts["Insert"])
                    {
                        //ошибку перехватывать и выводить, так как некоторые параметры могут истечь в записи.
                        string id = $"{this._deviceId} {filterValue} {i}";
                        i++;
                        // Insert failures are caught per command and reported as warnings, so one
                        // bad row does not stop the remaining commands or devices.
                        try
                        {
                            command.ExecuteCommand(deviceCommand, record[0], record[1], context.GetPollInterval());
                        }
                        catch (System.Data.SqlClient.SqlException)
                        {
                            //если ошибка при выполнении запроса, то внутри будет исключение и тогда запись не будет записана.
                            context.GetProgressIndicator().Warn(string.Empty, new Exception(String.Format(ResourceStrings.GetLocalizedText26(), id)));
                        }
                        catch (Exception ex2)
                        {
                            context.GetProgressIndicator().Warn(string.Empty, ex2);
                        }
                    }
                }
            }
        }

        if (this.property != null)
        {
            // After cancellation the iterator is cleared before the units run, so ExecuteUnits
            // sees a context with no iterator.
            if (context.IsCancelled() == true)
            {
                context.SetIterator(null);
                this.property.ExecuteUnits(deviceCommand, context);
                return;
            }
            this.property.ExecuteUnits(deviceCommand, context);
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
        if (!this._inserts.ContainsKey("Update"))
        {
            return;
        }
        foreach (SQLCommand command in this._inserts["Update"])
        {
            // The poll interval is passed in the slot that the caller's method signature calls
            // errorTypeIdx.
            command.ExecuteCommand(deviceCommand, new object[] { "@deviceNumber" }, new object[] { deviceNumber }, errorTypeIdx);
        }
    }

    /// <summary>
    /// Добавляет сообщения в общий пул найденных ошибок
    /// </summary>
    /// <param name="errorPocket">Общий пул найденных ошибок в узле</param>
    /// <param name="deviceNumber">Индекс устройства</param>
    /// <param name="msg">Сообщение</param>
    private void SaveError(Dictionary<int, Dictionary<string, IMessage> > errorPocket, int deviceNumber, IMessage msg)
    {
        if (!errorPocket.ContainsKey(deviceNumber))
        {
            errorPocket.Add(deviceNumber, new Dictionary<string, IMessage>());
        }

        var lastErrors = errorPocket[deviceNumber];

        // When an id repeats, the latest message replaces the stored one, so a later filter wins.
        if (!lastErrors.ContainsKey(msg.Info.Id))
        {
            lastErrors.Add(msg.Info.Id, msg);
            return;
        }
        lastErrors[msg.Info.Id] = msg;
    }

}
