// Stand-in for the licensing library, which is not in the tree and not served: it always refuses.

namespace LicensingModels
{
    /// <summary>
    /// The licence models the suite knows. None is what this stand-in reports: no licence.
    /// </summary>
    public enum LicenseModel
    {
        None = 0,
        Sudl,
        Mudl,
        Mudl_Nov,
        Mudl_Dec,
        Mudl_MoreNov,
        Mudl_XXLNov,
    }
}
