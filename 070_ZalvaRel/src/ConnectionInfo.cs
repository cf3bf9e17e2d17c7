/*
 * Captures the attributes of a connect element into read-only values exposed only through explicit
 * implementation of the connection-info interface. Missing attributes give null for the URI and
 * description and false for both flags.
 */
using System;
using System.Xml.XPath;
using ZalvaRel.Export;

/// <summary>
/// XML の「connect」要素から接続情報の構築を行います。
/// </summary>
internal sealed class ConnectionInfo : ZalvaRel.Export.IUdAppDeviceConnectionInfo
{
	private readonly Uri uri;
	private readonly Boolean isDefault;
	private readonly Boolean ohCallback;
	private readonly String value;

	internal ConnectionInfo(XPathNavigator connect)
	{
		XPathNavigator uri = connect.SelectSingleNode(@"@uri");
		XPathNavigator isDefault = connect.SelectSingleNode(@"@enabled");
		XPathNavigator ohCallback = connect.SelectSingleNode(@"@ohcall");
		XPathNavigator value = connect.SelectSingleNode(@"@description");

		// The Uri constructor throws UriFormatException when the value is relative or malformed,
		// so a bad uri attribute fails construction.
		this.uri = uri != null ? new Uri(uri.Value) : null;
		this.isDefault = isDefault != null ? isDefault.ValueAsBoolean : false;
		this.ohCallback = ohCallback != null ? ohCallback.ValueAsBoolean : false;
		this.value = value != null ? value.Value : null;
	}

	Uri IUdAppDeviceConnectionInfo.Uri
	{
		get { return this.uri; }
	}

	Boolean IUdAppDeviceConnectionInfo.Default
	{
		get { return this.isDefault; }
	}

	Boolean IUdAppDeviceConnectionInfo.OHCallback
	{
		get { return this.ohCallback; }
	}

	String IUdAppDeviceConnectionInfo.Description
	{
		get { return this.value; }
	}
}
