/*
 * Sets a user's SMS control, SMS reporting mode, phone number and PIN, and reads the phone number;
 * the user is named by an int number.
 */
using System;

namespace IXRIREL.Utilities
{
    public interface IControlUser : IControlGeneric
    {
        bool SetSmsControl(int userNumber, bool enable);
        bool SetSmsReporting(int userNumber, int mode);
        String GetPhoneNumber(int userNumber);
        bool SetPhoneNumber(int userNumber, String phoneNumber);
        bool SetPin(int userNumber, String pin);
    }
}
