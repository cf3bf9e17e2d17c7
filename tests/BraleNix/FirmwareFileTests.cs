using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UdPluginApi.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    /// <summary>
    /// The files the device class's firmware command opens (009 FormatSerializer): a firmware image
    /// (Intel HEX records) and a sealed package, as the image editor makes one. The plug-in's
    /// classes are internal and their global names repeat in other plug-ins, so they are reached by
    /// reflection.
    /// </summary>
    public sealed class FirmwareFileTests : IUdFailureLog, IDisposable
    {
        private const int Firmware = 1, Package = 2;
        private static readonly Assembly Plugin = typeof(BraleNixAPlugin.BraleNixAPanelPlugin).Assembly;
        private readonly string path = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(path);
        }

        private static object Call(object target, string type, string method, params object[] args)
        {
            MethodInfo info = Plugin.GetType(type).GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length
                    && m.GetParameters().Select((p, i) => p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException exception)
            {
                throw exception.InnerException;
            }
        }

        private object WriteImage(string identity)
        {
            object device = Activator.CreateInstance(Plugin.GetType("Device"), true);
            var block = new byte[128];
            Encoding.ASCII.GetBytes(identity).CopyTo(block, 0);
            Call(device, "Device", "Add", 0x8200u, new byte[16]);
            Call(device, "Device", "Add", 0x08010200u, block);
            using (FileStream stream = File.Create(path)) Call(device, "Device", "SerialCopyTo", stream);
            return device;
        }

        /// <summary>
        /// A firmware image passes the range and hardware checks (its product key read from the
        /// image), then stops at the model's definition files; an image without a readable
        /// identity is refused (with a message whose resource name is hidden).
        /// </summary>
        [Fact]
        public void FirmwareImageIsCheckedThenStopsAtTheModelDefinition()
        {
            object device = WriteImage("ATS-B500-1.11 2024/5/27");

            Assert.Equal(Firmware, (int)Call(null, "BraleNixPlugin.FormatSerializer", "DetectFormat", path));
            Exception stop = Record.Exception(() => Call(null, "BraleNixPlugin.FormatSerializer", "LoadDevice", this, path));
            Assert.IsType<FileNotFoundException>(stop);
            dynamic hardware = Call(null, "BraleNixPlugin.FormatSerializer", "ReadHardwareInfo", device);
            Assert.Equal("B500", (string)hardware.Key);

            // Refused with a message whose resource name is hidden: it stops there.
            WriteImage("no identity");
            Assert.Throws<System.Resources.MissingManifestResourceException>(() => Call(null, "BraleNixPlugin.FormatSerializer", "LoadDevice", this, path));
        }

        /// <summary>
        /// A sealed package (the image editor's result) is told apart from a firmware image and reads
        /// back with its product name; a changed byte fails its checksum (refused with a message
        /// whose resource name is hidden).
        /// </summary>
        [Fact]
        public void PackageReadsBackAndAChangedByteIsRefused()
        {
            object blob = Call(null, "ProtectedBlob", "Seal", "banner", (byte)2, new byte[] { 1, 2, 3, 4, 5 }, -8);
            byte[] sealedData = (byte[])Call(blob, "ProtectedBlob", "ToByteArray");
            File.WriteAllBytes(path, sealedData);

            Assert.Equal(Package, (int)Call(null, "BraleNixPlugin.FormatSerializer", "DetectFormat", path));
            Assert.Equal("banner", Call(Call(null, "BraleNixPlugin.FormatSerializer", "LoadFile", this, path), "ProtectedBlob", "ToText"));

            // The refusal's message is a plug-in resource whose name is hidden: it stops there.
            sealedData[sealedData.Length - 1] ^= 1;
            File.WriteAllBytes(path, sealedData);
            Assert.Throws<System.Resources.MissingManifestResourceException>(() => Call(null, "BraleNixPlugin.FormatSerializer", "LoadFile", this, path));
        }

        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
    }
}
