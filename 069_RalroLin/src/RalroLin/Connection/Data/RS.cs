namespace RalroLin.Connection.Data
{
    /// <summary>
    /// Messages of the connection data checks.
    /// </summary>
    internal static class RS
    {
        internal const string ModemModeInvalid = "The modem mode is not valid.";
        internal const string ModemNumberOfCallsInvalid = "The number of calls must be above zero.";
        internal const string ModemPhoneNumberParameterError = "The phone number contains an invalid character.";
        internal const string ModemPhoneNumberParameterErrorP = "A pause (P) is not allowed at this position of the phone number.";
        internal const string ModemPhoneNumberParameterErrorPlus = "A plus sign is only allowed at the start of the phone number.";
        internal const string ModemPhoneNumberParameterErrorW = "A wait (W) is not allowed at this position of the phone number.";
        internal const string ModemRingingTimeInvalid = "The ringing time must be between 0 and 255.";
        internal const string SafetelPhoneNumberInvalid = "The phone number is not valid.";
        internal const string SerialBaudRateInvalid = "The baud rate is not valid.";
        internal const string SerialNumberOfDataBitsSettingInvalid = "The number of data bits is not valid.";
        internal const string SerialParitySettingInvalid = "The parity setting is not valid.";
        internal const string SerialPortInvalid = "The serial port name is not valid.";
        internal const string SerialStopBitsSettingInvalid = "The stop bits setting is not valid.";
        internal const string StringIsTooLong = "The text is too long.";
        internal const string UriParsingInvalidBaudRateParameter = "The baud rate parameter is not a number.";
        internal const string UriParsingInvalidNumberOfCalls = "The number of calls parameter is not a number.";
        internal const string UriParsingInvalidNumberOfDataBitsParameter = "The data bits parameter is not a number.";
        internal const string UriParsingInvalidParityParameter = "The parity parameter is not valid.";
        internal const string UriParsingInvalidPath = "The path of the address is not valid.";
        internal const string UriParsingInvalidPortComponent = "The address has no port.";
        internal const string UriParsingInvalidRingingTime = "The ringing time parameter is not a number.";
        internal const string UriParsingInvalidStopBitsParameter = "The stop bits parameter is not valid.";
        internal const string UriParsingInvalidTcpPathOrQuery = "A TCP/IP address may not have a path or a query.";
    }

    /// <summary>
    /// Messages shared by all connection data types.
    /// </summary>
    internal static class Constants
    {
        internal const string HostnameNotValidMessage = "The host name is not valid.";
        internal const string MalformedConnectionString = "Malformed connection parameter: ";
        internal const string PortNotInValidRangeMessage = "The port must be between {0} and {1}.";
        internal const string UnknownParameter = "Unknown connection parameter: ";
        internal const string UnknownProtocolMessage = "The connection protocol is not known.";
    }
}

namespace RalroLin.Connection
{
    /// <summary>
    /// Messages of the UDP/IP address checks.
    /// </summary>
    internal static class Errors
    {
        internal const string ErrorMessage_ParsingInvalidUdpUri = "A UDP/IP address must have a port.";
        internal const string ErrorMessage_ParsingInvalidUdpUriWithPath = "A UDP/IP address may not have a path.";
        internal const string ErrorMessage_ParsingInvalidUdpUriLocalPort = "The local port of the UDP/IP address is not a number.";
    }
}
