namespace Components.Framework.AtsApiIntegration.Models
{
    /// <summary>
    /// The special day set on one date.
    /// </summary>
    public sealed class SpecialDayInSingleDay
    {
        public int Index { get; set; }

        public bool IsRecurrent { get; set; }

        public string Name { get; set; }
    }
}
