/*
 * Supplies the message id, display name, success message id, result-code property and a four-entry
 * property map that PanelCommandBase uses to build a table_load request and turn its success reply
 * into named flags.
 */
using SYTELOR.Config;
using System;
using System.Collections.Generic;

/// <summary>
/// This is the definition of the crls and wls table loads.
/// </summary>
internal sealed class CdcPanelCommand : PanelCommandBase
{
    public CdcPanelCommand()
    {
    }

    /// <summary>
    /// Keys become the keys of the result dictionary; values name the response properties, each
    /// read as a Boolean.
    /// </summary>
    private readonly static Dictionary<String, String> map = new Dictionary<String, String>()
    {
        {"CRLSList", "CRLSs" },
        { "CommandLoadMsg", "Commands Loaded" },
        { "CondRegLoadMsg", "Conditions Loaded" },
        { "StrategyLoadMsg", "Strategies Loaded" }
    };

    internal override Dictionary<string, string> PropertyMap => map;

    internal override string MsgID => "table_load";

    internal override string GetDisplayName => Messages.CRLSWLS;

    internal override string GetCommandIdProperty => "table_load_success";

    internal override String GetResultCodeProperty => "response_code";
}
