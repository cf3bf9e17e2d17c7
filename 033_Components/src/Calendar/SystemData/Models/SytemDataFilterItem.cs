/*
 * Concrete filter item whose CategoryId and Id are matched against actions.
 */
namespace Components.Calendar.SystemData.Models
{
    public sealed class SytemDataFilterItem : SytemDataFilterItemBase
    {
    }
}
