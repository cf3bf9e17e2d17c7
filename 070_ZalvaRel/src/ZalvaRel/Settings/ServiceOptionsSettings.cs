/*
 * Has no members, so it serializes to an empty Options element.
 */
namespace ZalvaRel.Settings
{
    using System.Xml.Serialization;

    public sealed class ServiceOptionsSettings
    {
        public ServiceOptionsSettings()
        {
        }
    }
}
