/*
 * Starts a test call by index and reads its state as a short. TestCallState names the values 0 to
 * 10, and NONE is another name for None, so both equal 0.
 */
namespace IXRIREL.Utilities
{
    public interface IControlTestCall : IControlGeneric
    {
        bool StartTest(int index);
        short GetTestState();
    }


    public enum TestCallState
    {
        None = 0,
        Ready = 1,
        LineFault = 2,
        NoDialTone = 3,
        NoHandshake = 4,
        NoKissoff = 5,
        CallSuccess = 6,
        Ack = 7,
        Handshake = 8,
        Dialing = 9,
        Error = 10,
        // 044 CallResultDialog: the cleared state, by its upper-case name.
        NONE = None
    }
}
