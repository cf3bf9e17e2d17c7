/*
 * Two panel control interfaces: IMonitorControl, whose Start, Stop and Pause each report bool, and
 * ISensorStateCheck, which returns the wireless sensor data of one DGP index as a dictionary keyed
 * by int.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZENBEZA.Utilities.common;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ZalvaRel;
using System.Security.Cryptography;

namespace ZENBEZA.Utilities
{
	public interface IMonitorControl : IPanelControl, IDisposable
	{
		bool Start();
		bool Stop();
		bool Pause();
	}

	public interface ISensorStateCheck : IPanelControl, IDisposable
	{
		IDictionary<int, WirelessSensorData> ReadSensorsState(int dgpIndex);
	}
}
