/*
 * Holds a reporting host and an account code, both set by the constructor and changeable
 * afterwards.
 */
namespace UdPluginApi.Data
{
    public class CSReportingData
    {
        public CSReportingData(string Host, string AccoutCode)
        {
            this.Host = Host;
            this.AccoutCode = AccoutCode;
        }
        public string Host { get; set; }
        public string AccoutCode { get; set; }
    }
}
