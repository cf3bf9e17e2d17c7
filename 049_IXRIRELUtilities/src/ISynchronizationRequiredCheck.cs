/*
 * Returns a nullable bool, so the result is true, false or null.
 */
using System.Data.Common;

namespace IXRIREL.Utilities
{
    public interface ISynchronizationRequiredCheck : IPanelControl
    {
        bool? Check(DbConnection database);
    }
}
