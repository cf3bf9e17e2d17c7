// Moved here from CommandBuilder.cs (which stays out of the build): the panel control of a
// test call, which ControlRegistry.BeginControl creates.
internal sealed class TestingPanelControl : ControlBase, IXRIREL.Utilities.IControlTestCall, IXRIREL.Utilities.IControlGeneric, IXRIREL.Utilities.IPanelControl, System.IDisposable
{
    private TestingPanelControl(ControlPort port, int[] addresses) : base(port, addresses, ResourceLookup.GetString(42298093))
    {
    }

    bool IXRIREL.Utilities.IControlTestCall.StartTest(int testNumber)
    {
        return ControlBase.IsAnswered(base.SendValue(ResourceLookup.GetString(42298100), testNumber));
    }

    short IXRIREL.Utilities.IControlTestCall.GetTestState()
    {
        return ControlBase.ToStateNumber(base.ReadValue(ResourceLookup.GetString(42298073)));
    }

    /// <summary>
    /// The constructor is private, so instances are made only through this method.
    /// </summary>
    internal static IXRIREL.Utilities.IControlTestCall Create(ControlPort port, int[] addresses)
    {
        return new TestingPanelControl(port, addresses);
    }
}
