namespace IXRIREL.Utilities
{
    /// <summary>
    /// Full set of areas (044's FullSetAreaControl): the set control's members; the panel tells a
    /// full set from a part set by the control asked for. Written from its callers: no part holds it.
    /// </summary>
    public interface IControlFullSetArea : IControlSetArea
    {
    }
}
