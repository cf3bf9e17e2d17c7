using Ace;
using System;
using Classic.Panel.Connection;
using Classic.Utilities;

/// <summary>
/// Команда к контроллеру
/// </summary>
internal sealed class MessageCommand
{
    /// <summary>
    /// Индекс
    /// </summary>
    private int _deviceNumber;

    /// <summary>
    /// Тип
    /// </summary>
    private MessageKind _partitionInfoType;

    /// <summary>
    /// Путь заголовка сообщения
    /// </summary>
    private string _headMessagePath;

    /// <summary>
    /// Путь тела сообщения
    /// </summary>
    private string _bodyMessagePath;

    /// <summary>
    /// Код сообщения в блоке
    /// </summary>
    private int _messageCode;

    /// <summary>
    /// Правило специального типа
    /// </summary>
    private bool _rule;

    #region Конструкторы

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="deviceNumber">Индекс</param>
    /// <param name="partitionInfoType">Тип</param>
    /// <param name="headMessagePath">Путь к заголовкам сообщений</param>
    /// <param name="bodyMessagePath">Путь тела сообщения</param>
    public MessageCommand(int deviceNumber, MessageKind partitionInfoType, string headMessagePath,  string bodyMessagePath)
    {
        this.SetKind(partitionInfoType);
        this.SetBodyMessagePath(bodyMessagePath);
        this.SetHeadMessagePath(headMessagePath);
        this.SetIndex(deviceNumber);
        this.SetSpecial(false);
    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="deviceNumber">Индекс</param>
    /// <param name="partitionInfoType">Тип</param>
    /// <param name="headMessagePath">Путь к заголовкам сообщений</param>
    /// <param name="bodyMessagePath">Путь тела сообщения</param>
    /// <param name="rule">Правило специального типа</param>
    public MessageCommand(int deviceNumber, MessageKind partitionInfoType, string headMessagePath, string bodyMessagePath, bool rule)
    {
        this.SetKind(partitionInfoType);
        this.SetBodyMessagePath( bodyMessagePath );
        this.SetHeadMessagePath(headMessagePath);
        this.SetIndex(deviceNumber);
        this.SetSpecial(rule);
    }

    #endregion

    /// <summary>
    /// Индекс
    /// </summary>
    public int GetIndex()
    {
        return _deviceNumber;
    }

    /// <summary>
    /// Задание индекса
    /// </summary>
    /// <param name="value">Индекс</param>
    public void SetIndex(int value)
    {
        _deviceNumber = value;
    }

    /// <summary>
    /// Тип
    /// </summary>
    public MessageKind GetKind()
    {
        return this._partitionInfoType;
    }

    /// <summary>
    /// Задание типа
    /// </summary>
    /// <param name="value">Тип</param>
    public void SetKind(MessageKind value)
    {
        this._partitionInfoType = value;
    }

    /// <summary>
    /// Путь к заголовкам сообщения
    /// </summary>
    /// <returns>Путь заголовка сообщения</returns>
    private string GetHeadMessagePath()
    {
        return _headMessagePath;
    }

    /// <summary>
    /// Задание пути к заголовкам сообщения
    /// </summary>
    /// <param name="value">Путь к заголовкам сообщений</param>
    private void SetHeadMessagePath(string value )
    {
        this._headMessagePath = value;
    }

    /// <summary>
    /// Путь к телу сообщения
    /// </summary>
    /// <returns>Путь тела сообщения</returns>
    private string GetBodyMessagePath()
    {
        return _bodyMessagePath;
    }

    /// <summary>
    /// Задание пути к телу сообщения
    /// </summary>
    /// <param name="value">Путь тела сообщения</param>
    private void SetBodyMessagePath(string value)
    {
        this._bodyMessagePath = value;
    }

    /// <summary>
    /// Код сообщения в блоке
    /// </summary>
    /// <returns>Код сообщения</returns>
    private int GetMessageCode()
    {
        return _messageCode;
    }

    /// <summary>
    /// Задание кода сообщения
    /// </summary>
    /// <param name="value">Код сообщения</param>
    private void SetMessageCode(int value)
    {
        this._messageCode = value;
    }

    /// <summary>
    /// Правило специального типа
    /// </summary>
    /// <returns>Признак спец правила</returns>
    private bool IsSpecial()
    {
        return _rule;
    }

    /// <summary>
    /// Правило специального типа
    /// </summary>
    /// <param name="value">Признак спец правила</param>
    private void SetSpecial(bool value)
    {
        this._rule = value;
    }

    /// <summary>
    /// Отправка команды контроллеру
    /// </summary>
    /// <param name="panel">Панель</param>
    /// <param name="values">Значение</param>
    /// <param name="setError">Делегат для сохранения ошибки</param>
    /// <param name="onError">Обработчик ошибки</param>
    /// <param name="matches">Дополнительные значения запроса</param>
    /// <returns>True если успешно</returns>
    public bool Execute(IPanelConnection panel, int values, Action<int, string> setError, Action<Exception> onError, object[] matches)
    {
        string message;
        // The message is created outside the try block, so a failure here reaches the caller
        // instead of onError.
        IMessage parameters = ((ClassicConnection) panel).CreateMessage(this.GetHeadMessagePath());
        try
        {
            // A special rule writes the value into record 1 and sets Count to 1; otherwise it goes
            // into the header record 0.
            if (this.IsSpecial() == true)
            {
               this.SetMessageIndexedProperty(parameters, this.GetBodyMessagePath(), values);
            }
            else
            {
               this.SetMessageProperty(parameters, this.GetBodyMessagePath(), values);
            }

            switch (this.GetKind())
            {
                case MessageKind.Test:
                    // Test with index 3 needs matches[0], and Return with index 2 needs matches[0]
                    // and matches[1]. A shorter array throws IndexOutOfRange, which is routed to
                    // onError and returns false.
                    if (this._deviceNumber == 3)
                        parameters.SetProperty(StringResolver.ResolveString(-296950358), 0, matches[0]);
                    break;
                case MessageKind.Return:
                    // группа Return
                    if (this._deviceNumber == 2)
                    {
                        parameters.SetProperty("ReturnState", 0, matches[0]);
                        parameters.SetProperty(StringResolver.ResolveString(-296950358), 0, matches[1]);
                    }
                    break;
                default:
                    break;
            }

            var outMsg = ((ClassicConnection)panel).ExecuteMessage(parameters);

            if (outMsg.Info.Id == "msg_rem_set_result")
            {
                // Status codes without a mapped text, such as 0, 1 and 4, produce no error.
                var status = (int)outMsg.GetProperty("RemoteOperationStatus", 0, typeof(int));
                switch (status)
                {
                    case 2:
                        message = ResourceStrings.GetLocalizedText06();
                        break;
                    case 3:
                        message = ResourceStrings.GetLocalizedText07();
                        break;
                    case 5:
                        message = ResourceStrings.GetLocalizedText08();
                        break;
                    case 6:
                        message = ResourceStrings.GetLocalizedText09();
                        break;
                    case 7:
                        message = ResourceStrings.GetLocalizedText10();
                        break;
                    case 8:
                        message = ResourceStrings.GetLocalizedText11();
                        break;
                    case 9:
                        message = ResourceStrings.GetLocalizedText12();
                        break;
                    default:
                        message = string.Empty;
                        break;
                }

                // For a device-parameter set the error reports the value that was sent; for other
                // requests it reports the status text.
                if (parameters.Info.Id == "msg_rem_set_deviceparam")
                {
                    if (!string.IsNullOrEmpty(message))
                        onError(new Exception(string.Format(ResourceStrings.GetLocalizedText03(), values)));
                }
                else
                {
                    if (!string.IsNullOrEmpty(message))
                        onError(new Exception(string.Format(ResourceStrings.GetLocalizedText30(), message)));
                }
            }
        }
        catch (Exception ex)
        {
            // Remote failure statuses call onError but still return true; only exceptions return
            // false.
            onError(ex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Переписать параметр пакета, добавление пакета
    /// </summary>
    /// <param name="message">Пакет</param>
    /// <param name="key">Ключ параметра</param>
    /// <param name="value">Новое значение</param>
    protected void SetMessageProperty(IMessage message, string key, object value)
    {
        message.SetProperty(key, 0, value);
    }

    /// <summary>
    /// Переписать параметр пакета
    /// </summary>
    /// <param name="message">Пакет</param>
    /// <param name="key">Ключ параметра</param>
    /// <param name="value">Новое значение</param>
    protected void SetMessageIndexedProperty(IMessage message, string key, object value)
    {
        // The indexed write requires the message to hold exactly one record before record 1 is
        // set.
        message.Count = 1;
        message.SetProperty(key, 1, value);
    }
}
