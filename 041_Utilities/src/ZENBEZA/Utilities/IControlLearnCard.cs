/*
 * Card learning: new-card and learn-card events, errors raised as an Exception, devices listed as
 * int-string pairs per device class, and LearnCardForUser taking a user number and raw card bytes.
 */
using System;
using System.Collections.Generic;


namespace ZENBEZA.Utilities
{
	public interface IControlLearnCard : IControlGeneric, IPanelControl, IDisposable
	{
		event ControlLearnCard_NewCardDelegate OnNewCard;
		
		event ControlLearnCard_LearnCardDelegate OnLearnCard;
		
		event Action<Exception> OnLearnError;
		
		KeyValuePair<int, string>[] GetAvailableDevices(int deviceClassId);
		string GetUserName(int user);
		void LearnCardForUser(int user, byte[] data);
	}
}
