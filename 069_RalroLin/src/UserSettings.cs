using System;
using UdPluginApi.Utilities.CommonUsers;

// Provides the settings of common users.
internal sealed class UserSettings : IUdCommonUsersSettings
{
    // the duress mode
    private readonly UdCommonUsers.Duress cDuress;

    // the lowest user number
    private readonly Int32 cMinimumUserNumber;

    // the length of PIN codes
    private readonly Int32 cPinLength;

    // Creates the object.
    internal UserSettings(Int32 inDuress, Int32 inMinimumUserNumber, Int32 inPinLength)
    {
        // remember
        cDuress = (UdCommonUsers.Duress)inDuress;
        // The duress mode is cast without range checks, so an unknown number becomes an undefined
        // enum value.
        cMinimumUserNumber = inMinimumUserNumber;
        // PIN length and minimum user number are stored unvalidated; zero or negative values pass
        // through.
        cPinLength = inPinLength;
    }

    // The duress mode.
    public UdCommonUsers.Duress Duress
    {
        // access
        get { return cDuress; }
    }

    // The lowest user number.
    public Int32 MinimumUserNumber
    {
        // access
        get { return cMinimumUserNumber; }
    }

    // The length of PIN codes.
    public Int32 PinLength
    {
        // access
        get { return cPinLength; }
    }
}
