// The fob form SensorPropertyEditor copies a fob with and shows on its second controller kind; EvteTix 012 uses one
// form (DgpSensorControl) for both kinds, so this is FobSensorControl under the name SensorPropertyEditor calls.
using System;
using System.Collections.Generic;
using System.Data;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class FobSensorEditor : FobSensorControl
{
    public FobSensorEditor(IUdFailureLog failureLog, Dictionary<string, int> keyFields, string tableName, IDbCommand command, TypeMaker typeMaker, Action refresh)
        : base(failureLog, keyFields, tableName, command, typeMaker, refresh)
    {
    }
}
