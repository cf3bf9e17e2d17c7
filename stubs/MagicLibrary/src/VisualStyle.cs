// Small replacement for the docking library (Crownwood.Magic), which is not served.

namespace Crownwood.Magic.Common
{
    /// <summary>
    /// The look of the docking windows. The replacement draws every style the same way.
    /// </summary>
    public enum VisualStyle
    {
        IDE,
    }
}
