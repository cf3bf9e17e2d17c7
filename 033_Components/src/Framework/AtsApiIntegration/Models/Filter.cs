namespace Components.Framework.AtsApiIntegration.Models
{
    /// <summary>
    /// A schedule filter the panel defines.
    /// </summary>
    public sealed class Filter
    {
        public int? Id { get; set; }

        public string Name { get; set; }
    }
}
