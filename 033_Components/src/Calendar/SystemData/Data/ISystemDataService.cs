/*
 * Returns grid rows of system data that match a filter.
 */
using Components.Calendar.SystemData.Models;
using System.Collections.Generic;

namespace Components.Calendar.SystemData.Data
{
    public interface ISystemDataService
    {
        List<GridRow> GetSystemData(SystemDataFilter systemDataFilter);
    }
}
