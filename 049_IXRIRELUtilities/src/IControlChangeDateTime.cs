/*
 * Sets the panel date and time from one DateTime and returns a bool.
 */
using System;

namespace IXRIREL.Utilities
{
    public interface IControlChangeDateTime : IControlGeneric
    {
        bool SetTimeDate(DateTime time);
    }
}
