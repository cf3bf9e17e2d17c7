/*
 * Reads and writes keyed string, int and bool settings. GetBool takes its default as an int.
 */
namespace UdPluginApi.Framework
{
    public interface IUdSysConfig
    {
        string GetString(string key);
        int GetInt(string key, int defaultValue);
        bool GetBool(string key, int defaultValue);
        void SetString(string key, string value);
        void SetBool(string key, bool value);
        void SetInt(string key, int value);
    }
}
