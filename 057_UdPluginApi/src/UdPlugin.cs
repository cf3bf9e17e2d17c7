using System;

namespace UdPluginApi
{
    /// <summary>
    /// Applied once to a plugin class to identify it to the host; the identifier, version and
    /// backup manifest are fixed at construction.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class UdPluginAttribute : Attribute
    {
        public UdPluginAttribute(Guid classIdentifier, string version, string dbBackupManifest)
        {
            ClassIdentifier = classIdentifier;
            Version = version;
            DbBackupManifest = dbBackupManifest;
        }
        /// <summary>
        /// The string form lets the identifier be written in an attribute argument; new Guid throws
        /// FormatException for a malformed string, and ArgumentNullException for null.
        /// </summary>
        public UdPluginAttribute(string classIdentifier, string version, string dbBackupManifest) : this(new Guid(classIdentifier), version, dbBackupManifest)
        {
        }
        /// <summary>
        /// The backup manifest named by a type: its full name is the manifest's resource name
        /// (001's [UdPlugin] passes typeof(DbBackupManifest)). Typed object, so a null argument
        /// still picks the string form.
        /// </summary>
        public UdPluginAttribute(string classIdentifier, string version, object dbBackupManifest) : this(classIdentifier, version, (dbBackupManifest as Type)?.FullName ?? dbBackupManifest as string)
        {
        }
        public Guid ClassIdentifier { get; }
        public string Version { get; }
        public string DbBackupManifest { get; }
        /// <summary>
        /// Settable so it can be given as a named attribute argument; defaults to None.
        /// </summary>
        public UdCommunicationType CommunicationType { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class UdProbeAttribute : Attribute
    {
        public UdProbeAttribute(Guid familyIdentifier)
        {
            FamilyIdentifier = familyIdentifier;
        }
        /// <summary>
        /// new Guid throws FormatException on a malformed string, so a bad identifier fails when
        /// the attribute is read.
        /// </summary>
        public UdProbeAttribute(string familyIdentifier) : this(new Guid(familyIdentifier))
        {
        }
        public Guid FamilyIdentifier { get; private set; }
    }
}
