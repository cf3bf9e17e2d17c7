/*
 * Small internal contracts: a runnable action, a resettable state source, a set of item types with
 * grouped item data, and a schedule-lookup delegate.
 */
using System;
using System.Collections.Generic;
using ZalvaRel.Configuration;

internal interface IExecutable
{
    void Execute();
}

internal interface IStateSource
{
    bool IsReady();
    object GetState();
    void Reset();
}

internal struct ItemTypeSet
{
    public Type ItemType;
    public Type[] ItemTypes;
    public Type BaseType;
    public List<List<ItemData>> ItemGroups;
}

internal delegate Dictionary<int, List<ScheduleEntry>> EntryListResolver(DateTime date, int id, PeriodMode mode);
