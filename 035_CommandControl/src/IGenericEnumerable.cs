/*
 * Pairs a typed enumerable over the untyped source with a status-data receiver.
 */
using System.Collections.Generic;
using ZENBEZA.Utilities;

internal interface IGenericEnumerable<T0> : IEnumerableSource {
    IGenericEnumerator<T0> GetEnumerator();
}
interface IStatusDataReceiver{void UpdateStatusDevices(IEnumerable<StatusDeviceData> devices);}
