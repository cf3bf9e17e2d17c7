/*
 * Carries file content for a client and device, with its ContentType and DocumentType.
 */
using System;

namespace UdPluginApi.Events
{
    public class EventUdFileParameters : EventArgs
    {
        public readonly int ClientIdentifier;
        public readonly int DeviceIdentifier;
        public readonly byte[] Content;
        public readonly ContentType Type;
        public readonly DocumentType DocumentType;
        public EventUdFileParameters(int clientId, int deviceId, byte[] content, ContentType type, DocumentType docType)
        {
            ClientIdentifier = clientId;
            DeviceIdentifier = deviceId;
            Content = content;
            Type = type;
            DocumentType = docType;
        }
        /// <summary>
        /// ClientIdentifier is not printed. The size is the byte count, e.g. 2048, or "---" when
        /// Content is null. Aliased enum values such as HTML/Html may print under either name.
        /// </summary>
        public override string ToString()
        {
            return string.Format("device id: {0}, content type: {1}, document type: {2}, size: {3}", DeviceIdentifier, Type.ToString(), DocumentType.ToString(), Content != null ? Content.Length.ToString() : "---");
        }
    }
}
