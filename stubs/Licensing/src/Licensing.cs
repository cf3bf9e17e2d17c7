// Stand-in for the licensing library, which is not in the tree and not served: it always refuses.

using System;
using System.Data;

namespace LicensingModels
{
    /// <summary>
    /// Reads the licence limits of a downloader type. This stand-in finds no licence: every limit is
    /// zero, so every licence check refuses.
    /// </summary>
    public static class Licensing
    {
        public static IModelLimits GetModelLimits(Func<IDbConnection> connectionFactory, int downloaderType)
        {
            return new NoLicense();
        }

        private sealed class NoLicense : IModelLimits
        {
            public LicenseModel Model => LicenseModel.None;

            public int NumOfPanelsInDB => 0;

            public int NumOfServices => 0;

            public int NumOfGUIs => 0;

            public string ProductID => string.Empty;

            public string CompanyName => string.Empty;
        }
    }
}
