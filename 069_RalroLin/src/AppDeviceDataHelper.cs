using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using ZalvaRel.Export;
using RalroLin.Connection.Data;

// Provides helper methods for retrieving information about communication device connectivity.
internal sealed partial class AppDeviceDataHelper : IUdAppDeviceDataHelper
{
    // Creates the helper.
    private AppDeviceDataHelper()
    {
    }

    // Reads connection information from the specified .NET Stream.
    IUdAppDeviceDataReader IUdAppDeviceDataHelper.Read(Stream inStream)
    {
        // load, without resolving external entities
        XPathDocument aDoc;
        // DTDs are ignored and no resolver is set, so external entities and referenced documents
        // are never loaded from the stream.
        using (var aXmlReader = XmlReader.Create(inStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
        {
            // The XPathDocument holds all content in memory, so the reader can be disposed here;
            // the stream stays open for the caller to dispose.
            aDoc = new XPathDocument(aXmlReader);
        }

        // build a reader
        return new AppDeviceDataReader(aDoc);
    }

    // Determines the destination address of an existing TCP/IP connection.
    Boolean IUdAppDeviceDataHelper.TryGetTcpIpAddress(Uri inConnectionUri, out String outRemoteAddress, out Int32 outRemotePort)
    {
        // check if this is TCP/IP connection
        if (inConnectionUri.Scheme != "tcpip")
        {
            // not a TCP/IP connection
            outRemoteAddress = null;
            // Output parameters must be assigned on every path; null and zero mark the failure
            // case.
            outRemotePort = 0;

            // failure
            return false;
        }

        // this is TCP/IP, build an interpreter of connection data
        var aConnectionData = new TcpIpClientConnectionData(inConnectionUri);

        // success
        outRemoteAddress = aConnectionData.Address;
        // Address and port are parsed by the connection data class; a malformed tcpip URI can
        // throw there instead of returning false.
        outRemotePort = aConnectionData.Port;

        return true;
    }

    // Determines the destination address of an existing UDP/IP connection.
    Boolean IUdAppDeviceDataHelper.TryGetUdpIpAddress(Uri inConnectionUri, out String outRemoteAddress, out Int32 outRemotePort, out Int32 outLocalPort)
    {
        // check if this is UDP/IP connection
        if (inConnectionUri.Scheme != "udpip")
        {
            // not a UDP/IP connection
            outRemoteAddress = null;
            // All three outputs are cleared because C# requires every out parameter set before
            // returning.
            outRemotePort = 0;
            outLocalPort = 0;

            // failure
            return false;
        }

        // this is UDP/IP, build an interpreter of connection data
        var aConnectionData = new UdpIpClientConnectionData(inConnectionUri);

        // success
        outRemoteAddress = aConnectionData.Address;
        // The remote port is the transmit port, while the local port is the listen port of the
        // same connection.
        outRemotePort = aConnectionData.TransmitPort;
        outLocalPort = aConnectionData.ListenPort;

        return true;
    }

    // Information about an application device's network connectivity.
    private sealed partial class AppDeviceConnectionInfo : IUdAppDeviceConnectionInfo
    {
        // the device address
        private readonly Uri cUri;

        // whether the serial number is swapped
        private readonly Boolean cSerialNumberSwapped;

        // whether the product code is swapped
        private readonly Boolean cProductCodeSwapped;

        // the product name
        private readonly String cProductName;

        // the connection entry
        private readonly XPathNavigator cNode;

        // The connection as GUIClient's DeviceAppTemplateBuilder writes it.
        public Uri Uri => cNode.SelectSingleNode("./uri") is XPathNavigator aUri ? new Uri(aUri.Value) : null;

        public Boolean Default => cNode.SelectSingleNode("./def")?.ValueAsBoolean ?? false;

        public Boolean OHCallback => cNode.SelectSingleNode("./oh")?.ValueAsBoolean ?? false;

        public String Description => cNode.SelectSingleNode("./description")?.Value;

        // Builds the object.
        internal AppDeviceConnectionInfo(XPathNavigator inReader)
        {
            cNode = inReader;
            // fill in some basic device information
            XPathNavigator aUri = inReader.SelectSingleNode("./EthernetIp/DeviceAddress[@Scheme='cip-enet']/child::node()");
            // A missing address node yields a null Uri; a present but malformed value throws
            // UriFormatException.
            cUri = (aUri != null) ? new Uri(aUri.Value) : null;
            // Missing swap flags default to false; a present value that is not xs:boolean text
            // throws.
            cSerialNumberSwapped = inReader.SelectSingleNode("./EthernetIp/SerialNumberSwapped")?.ValueAsBoolean ?? false;
            cProductCodeSwapped = inReader.SelectSingleNode("./EthernetIp/ProductCodeSwapped")?.ValueAsBoolean ?? false;
            // The product name is null when absent, not empty.
            cProductName = inReader.SelectSingleNode("./EthernetIp/ProductName")?.Value;
        }
    }

    // Provides a helper for iteration with data access objects.
    private sealed partial class AppDeviceDataReader : IUdAppDeviceDataReader
    {
        // the reader
        private readonly XPathNavigator cReader;

        // Prepares the object.
        internal AppDeviceDataReader(XPathDocument inDocument)
        {
            // remember
            cReader = inDocument.CreateNavigator();
        }
    }
}
