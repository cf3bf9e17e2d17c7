/*
 * Returns a comparison report as bytes for a context's restore point.
 */
namespace UdPluginApi.Framework
{
    public interface IUdComparisonReportHelper
    {
        byte[] CompareOrDeleteRestorePoint(IUdContext context);
    }
}
