/*
 * Polls a controller for its partition items in growing pages and writes a database row for each
 * partition that is both active and failing. ExecuteOnCommand instead writes a single number
 * through the command. Both paths reuse the caller's IDbCommand, so they clear its parameters
 * before setting new text and parameters.
 */
using System;
using System.Data;
using Classic.Panel.Connection;
using Classic.Panel.Diagnostics;
using Classic.Utilities;
using Ace;

/// <summary>
/// Задача диагностики разделов
/// </summary>
internal sealed class DiagnosticsTask : DiagnosticTestBase
{
    #region Конструкторы

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="node">Подсистема диагностики</param>
    internal DiagnosticsTask(DiagnosticsEngine node) : base( node, StringResolver.ResolveString(-296955214), StringResolver.ResolveString(-296955253))
    { }

    #endregion

    /// <summary>
    /// Запись значения через команду к базе данных
    /// </summary>
    /// <param name="command">Команда к базе данных</param>
    /// <param name="number">Номер</param>
    internal override void ExecuteOnCommand(IDbCommand command, int number)
    {
        // Without this, parameters left from an earlier use of the same command would stay
        // attached to this statement.
        command.Parameters.Clear();
        command.CommandText = StringResolver.ResolveString(-296955247);
        command.AddParameter(StringResolver.ResolveString(-296954222), DbType.Int32).Value = number;
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Опрос разделов контроллера и запись результата
    /// </summary>
    /// <param name="panel">Подключение к контроллеру</param>
    /// <param name="command">Команда к базе данных</param>
    /// <param name="number">Номер</param> 
    internal override void ExecuteForConnection(ClassicConnection panel, IDbCommand command, int number)
    {
        // The first request asks for one item with WithStates 16. Later rounds change only Limit,
        // so the other properties carry over.
        var requestMsg = panel.CreateMessage("msg_get_partd_items");
        requestMsg.SetProperty("Limit", 0, 1);
        requestMsg.SetProperty("WithStates", 0, 16);

        while (true)
        {
            var respMsg = panel.ExecuteMessage(requestMsg);

            // Any reply other than the item list ends polling. Apart from the size check below,
            // this is the loop's only exit.
            if (respMsg.Info.Id != "msg_partd_items")
                break;

            for (var recNo = 1; recNo <= respMsg.Count; recNo++)
            {
                SetError(command, number, respMsg, recNo);
            }

            // The next page size is the reply count plus HasMore. For example, Count 1 with
            // HasMore 1 gives Limit 2. Once the value passes 16, polling stops.
            var requestCount = GetNextElementNum(respMsg);
            if (requestCount > 16)
                break;

            requestMsg.SetProperty("Limit", 0, requestCount);
        }
    }

    private static int GetNextElementNum(IMessage message)
    {
        return message.Count + (int)message.GetProperty("HasMore", 0, typeof(int));
    }

    private static void SetError(IDbCommand command, int number, IMessage respMsg,int recNo)
    {
        bool isActive = (bool)respMsg.GetProperty("Active", recNo, typeof(bool));
        bool hasFailure = (bool)respMsg.GetProperty("HasFailure", recNo, typeof(bool));

        // Records that are inactive, or active without a failure, write nothing.
        if (!(isActive && hasFailure))
        {
            return;
        }

        // Records are numbered from 1, so recNo 3 with HasMore 0 stores 2. A nonzero HasMore
        // shifts every number by that amount.
        int deviceNumber = recNo - 1 + (int)respMsg.GetProperty("HasMore", 0, typeof(int));

        command.Parameters.Clear();
        command.CommandText = StringResolver.ResolveString(-296955356);

        command.AddParameter(StringResolver.ResolveString(-296954222), DbType.Int32).Value = number;
        command.AddParameter(StringResolver.ResolveString(-296955460), DbType.Int32).Value = deviceNumber;

        command.ExecuteNonQuery();
    }

}
