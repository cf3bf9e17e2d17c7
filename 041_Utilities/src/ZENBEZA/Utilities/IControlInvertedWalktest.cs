/*
 * OnData carries one zone per call with an expired flag, a time and a name; StartReport and Reset
 * drive the report.
 */
using System;

namespace ZENBEZA.Utilities
{
	public delegate void OnInvertedWalkTestData(int zone, bool expired, int time, string name);

	public interface IControlInvertedWalktest : IControlGeneric, IPanelControl, IDisposable
	{
		event OnInvertedWalkTestData OnData;

		bool StartReport();
		bool Reset();
	}
}
