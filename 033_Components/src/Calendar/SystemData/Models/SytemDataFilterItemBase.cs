/*
 * Shared filter item data: a category id, an item id and display text.
 */
namespace Components.Calendar.SystemData.Models
{
    public abstract class SytemDataFilterItemBase
    {
        public int CategoryId { get; set; }
        public int Id { get; set; }
        public string DisplayName { get; set; }
    }
}
