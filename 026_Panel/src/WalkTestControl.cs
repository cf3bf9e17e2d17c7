/*
 * Exposes a panel's walk test through IControlWalkTest. Status reads and the failed-flag reset
 * work directly on the ClassicConnection held in parent. Starts, cancels and the area, zone and
 * arm queries instead go through the base class's m_DrvCon_GetParam and m_DrvCon_SetParam, using
 * names fetched from ResourceLookup. Create hands callers the interface rather than the class.
 * MessageStore gains a lazy iterator over its message array in ring order.
 */
#region Using Directive

using System;
using System.Collections.Generic;

using Ace;

using Classic.Utilities;
using Classic.Panel.Connection;

#endregion

#region WalkTestControl class

internal sealed class WalkTestControl : WalkTestControlBase, IControlWalkTest
{
    /// <summary>
    /// Kept because several interface members read and write walk-test state on the connection
    /// itself rather than through parameter calls.
    /// </summary>
    private readonly ClassicConnection parent;

    public WalkTestControl(ControlContext options, ClassicConnection parent, int[] panelIndex)
        : base(options, parent, panelIndex)
    {
        this.parent = parent;
    }

    #region IControlWalkTest Members

    int IControlWalkTest.GetWalkTestStatus()
    {
        return parent.WalkTestStatus;
    }

    bool IControlWalkTest.GetWalkTestFailed()
    {
        return parent.WalkTestFailed;
    }

    bool IControlWalkTest.GetEnabledLiveLog()
    {
        return parent.EnabledLiveLog;
    }

    void IControlWalkTest.ResetWalkTestFailed()
    {
        parent.WalkTestFailed = false;
    }

    int IControlWalkTest.GetEventSourceZone()
    {
        return parent.EventSourceZone;
    }

    void IControlWalkTest.CancelEngWalkTest()
    {
        m_DrvCon_SetParam(ResourceLookup.GetString(1434257935));
    }

    void IControlWalkTest.CancelUserWalkTest()
    {
        m_DrvCon_SetParam(ResourceLookup.GetString(1434258398));
    }

    IList<object> IControlWalkTest.GetAreas(int areaFrom, int areaTo)
    {
        return ToObjectList(m_DrvCon_GetParam(ResourceLookup.GetString(1434258420), areaFrom, areaTo));
    }

    Dictionary<object, IList<int>> IControlWalkTest.GetZones(int areaNumberFrom, SetOperation setOperation, int areaNumberTo, int zoneFrom, int zoneTo)
    {
        return ToZoneDictionary(m_DrvCon_GetParam(ResourceLookup.GetString(1434258329), areaNumberTo, zoneFrom), areaNumberFrom, setOperation, zoneTo);
    }

    void IControlWalkTest.StartUserWalkTest(object[] areasAndZones)
    {
        m_DrvCon_SetParam(ResourceLookup.GetString(1434258318), areasAndZones);
    }

    void IControlWalkTest.StartEngWalkTest(object[] areasAndZones)
    {
        m_DrvCon_SetParam(ResourceLookup.GetString(1434258341), areasAndZones);
    }

    object[] IControlWalkTest.GetAreasArmedStatuses()
    {
        List<bool> armStates = new List<bool>();
        // Areas 1 to 16 are queried one at a time, with the same number as both bounds, so the
        // result holds 16 entries and index 0 is area 1.
        for (int areaNumber = 1; areaNumber <= 16; areaNumber++)
        {
            armStates.Add(ToBool(m_DrvCon_GetParam(ResourceLookup.GetString(1434258293), areaNumber, areaNumber)));
        }
        // Each bool is boxed to object to match the interface's object[] return type.
        return Array.ConvertAll<bool, object>(armStates.ToArray(), (bool arg) => { return arg; });
    }

    #endregion

    internal static IControlWalkTest Create(ControlContext options, ClassicConnection parent, int[] panelIndex)
    {
        return new WalkTestControl(options, parent, panelIndex);
    }
}

#endregion

internal abstract partial class MessageStore
{
    protected IEnumerable<KeyValuePair<int, IMessage>> EnumerateMessages()
    {
        // Walks from the slot after headIndex to the end, then wraps from 0 through headIndex,
        // skipping null slots. With capacity 4 and headIndex 1, the order is 2, 3, 0, 1.
        for (int index = headIndex + 1; index < capacity; index++)
        {
            IMessage message = messages[index];
            if (null != message)
            {
                yield return new KeyValuePair<int, IMessage>(index, message);
            }
        }
        for (int index = 0; index <= headIndex; index++)
        {
            IMessage message = messages[index];
            if (null != message)
            {
                yield return new KeyValuePair<int, IMessage>(index, message);
            }
        }
    }
}
