// Joined from EvteTix 014 (BuildRequestCommand.cs) into the IXRIREL family.
using System;
using System.Text;
using Ace;
using IXRIREL.Panel.Connection;
using UdPluginApi.Utilities;

internal sealed class BuildRequestCommand : ConnectionOperation
{
    private readonly IMessage auto;

    internal BuildRequestCommand(PanelConnection panel, IUdProgressIndicator progress, params string[] args) : base(panel, progress)
    {
        auto = BuildRequest(panel, args);
    }

    internal static IMessage BuildRequest(PanelConnection panel, string[] args)
    {
        IMessage msg = panel.CreateMessage("AutoConfigureRequest");
        // Exactly two arguments are needed, the MAC address and the version number; any other
        // count throws.
        if (args.Length == 2)
        {
            msg.SetProperty("Mode", 0, "Download");
            msg.SetProperty("MacAddress", 0, Pad(args[0]));
            msg.SetProperty("VersionNo", 0, Pad(args[1]));
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }
        return msg;
    }

    internal override bool IsRelevant(IMessage m)
    {
        return false;
    }

    protected override void OnStarted()
    {
    }

    protected override void Prepare()
    {
        // Switches the panel into download and diagnostics mode before the requests in Execute are
        // sent.
        GetConnection().ConnectWithOptions(ConnectOptions.Download, ConnectOptions.Diagnostics, "SetMode");
    }

    protected override void Execute()
    {
        PanelConnection panel = GetConnection();
        // The self test is sent and its reply awaited before the auto-configure request.
        panel.EndSendRequest(panel.BeginSendRequest(panel.CreateMessage("RunSelfTest"), null));
        panel.EndSendRequest(panel.BeginSendRequest(auto, null));
    }

    protected override void OnFinished()
    {
    }

    private static byte[] Pad(string s)
    {
        var bts = Encoding.ASCII.GetBytes(s);
        // ASCII bytes are padded with zeros or cut to exactly 12 bytes; "AB" gives 2 bytes and 10
        // zeros.
        Array.Resize(ref bts, 12);
        return bts;
    }
}
