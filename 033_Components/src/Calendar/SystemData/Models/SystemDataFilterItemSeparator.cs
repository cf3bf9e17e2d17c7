/*
 * Filter item that implements IItemSeparator and adds no members.
 */
using Components.Framework.Wpf.Infrastructure;

namespace Components.Calendar.SystemData.Models
{
    public sealed class SystemDataFilterItemSeparator : SytemDataFilterItemBase, IItemSeparator
    {
    }
}
