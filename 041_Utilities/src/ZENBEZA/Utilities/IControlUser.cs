/*
 * User settings by user number: SMS control and reporting, phone number, PIN and region. SetRegion
 * takes many user and region pairs in one call, and its nullable region matches GetRegion's int?
 * result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZENBEZA.Utilities
{
	public interface IControlUser : IControlGeneric, IPanelControl, IDisposable
	{
		bool SetSmsControl(int userNumber, bool enable);
		bool SetSmsReporting(int userNumber, int mode);
		string GetPhoneNumber(int userNumber);
		bool SetPhoneNumber(int userNumber, string phoneNumber);
		bool SetPin(int userNumber, string pin);
		KeyValuePair<int, string>[] GetAvailableRegions();
		int? GetRegion(int userNumber);
		bool SetRegion(IEnumerable<KeyValuePair<int, int?>> userRegionPairs);
	}
}
