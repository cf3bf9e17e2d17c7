// Small replacement for the docking library (Crownwood.Magic), which is not served.

namespace Crownwood.Magic.Docking
{
    /// <summary>
    /// Where a content is docked in the host window.
    /// </summary>
    public enum State
    {
        DockTop,
        DockBottom,
        DockLeft,
        DockRight,
    }
}
