/*
 * Defines a ProcessStep subclass for an AtsDgpDevice panel session that passes its constructor
 * arguments unchanged to the base class and reports five stages.
 */
using System;
using System.Data;
using Ace;
using Ace.Ats;
using EvteTix.Panel.Connection;

internal sealed class AtsPanelSession : ProcessStep
{
    internal AtsPanelSession(Action<Exception> onError, IDbConnection dbConnection, int number, PanelConnection panelConnection, AtsDgpDevice device, IMessage message) : base(onError, dbConnection, number, panelConnection, device, message)
    {
    }
    /// <summary>
    /// Holds three names, each fetched by number from StringLookup.abh once, when the class is
    /// first initialized.
    /// </summary>
    internal static readonly string[] LookupNames = new string[]
    {
        StringLookup.abh(1514085028),
        StringLookup.abh(1514085034),
        StringLookup.abh(1514085048)
    };
    internal override int StageCount() => 0x5;
    protected internal override void InitializeMessages()
    {
    }
    protected internal override void RunStages()
    {
    }
}
