// Stand-in for the licensing library, which is not in the tree and not served: it always refuses.

namespace LicensingModels
{
    /// <summary>
    /// The limits a licence grants.
    /// </summary>
    public interface IModelLimits
    {
        LicenseModel Model { get; }

        int NumOfPanelsInDB { get; }

        int NumOfServices { get; }

        int NumOfGUIs { get; }

        string ProductID { get; }

        string CompanyName { get; }
    }
}
