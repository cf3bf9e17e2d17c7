/*
 * Reads an XML device configuration file once, at construction, into a list of StatusDeviceData
 * records that GetDevices hands out. The constructor parses the file, registers a namespace prefix
 * and selects the device nodes with an XPath query, then calls Load to turn each node into a
 * record. Load fills each device from its attributes, and builds its status list and command list
 * from two kinds of child element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Classic.Utilities;
using Classic.Config;

internal sealed class DeviceConfigReader {

	#region Constructor
	public DeviceConfigReader( string fileName ) {
		LoaderStream FileStream = new LoaderStream( fileName );
		configFileName = fileName;
		XmlDoc = new XmlDocument();
		XmlDoc.Load( ( Stream ) FileStream );
		xmlMemberList = XmlDoc.DocumentElement;
		xmlNamespaceManager = new XmlNamespaceManager( XmlDoc.NameTable );
		xmlNamespace = StringResources.fs( 492847518 );
		xmlNamespaceManager.AddNamespace( StringResources.fs( 492847475 ), xmlNamespace );
		// xmlListNode must be set before Load runs, because Load iterates this node list and reads
		// no other source.
		xmlListNode = xmlMemberList.SelectNodes( StringResources.fs( 492847481 ), xmlNamespaceManager );
		#region List of Classes
		mCommandsClasses = Load();
		#endregion
	}
	#endregion
	#region Public Methods
	/// <summary>
	/// Returns the stored list itself, so a caller that adds or removes entries changes what later
	/// calls return.
	/// </summary>
	public List<StatusDeviceData> GetDevices() {
		#region Return values
		return mCommandsClasses;
		#endregion
	}
	#endregion
	#region Private Methods
	private List<StatusDeviceData> Load() {
		mCommandsClasses = new List<StatusDeviceData>();
		foreach( XmlNode node in xmlListNode ) {
			StatusDeviceData sdd = new StatusDeviceData();
			foreach( XmlNode attributenode in node.Attributes ) {
				if( attributenode.Name.Equals( StringResources.fs( 492847426 ), StringComparison.InvariantCultureIgnoreCase ) ) {
					// Enum.Parse ignores case and throws on a name that is not in ATSDevices,
					// which aborts the whole constructor.
					sdd.Id = ( int ) Enum.Parse( typeof( ATSDevices ), attributenode.InnerText, true );
				} else if( attributenode.Name.Equals( StringResources.fs( 492847435 ), StringComparison.InvariantCultureIgnoreCase ) ) {
					sdd.Name = CultureResources.GetString( attributenode.InnerText );
				} else if( attributenode.Name.Equals( StringResources.fs( 492847422 ), StringComparison.InvariantCultureIgnoreCase ) ) {
					// An empty attribute leaves TableName unset rather than storing an empty
					// string; the next two fields follow the same rule.
					if( !attributenode.InnerText.Equals( string.Empty, StringComparison.InvariantCultureIgnoreCase ) ) {
						sdd.TableName = attributenode.InnerText;
					}
				}
				else if( attributenode.Name.Equals( StringResources.fs( 492847394 ), StringComparison.InvariantCultureIgnoreCase ) ) {
					if( !attributenode.InnerText.Equals( string.Empty, StringComparison.InvariantCultureIgnoreCase ) ) {
						sdd.IndexField = attributenode.InnerText;
					}
				}
				else if( attributenode.Name.Equals( StringResources.fs( 492847376 ), StringComparison.InvariantCultureIgnoreCase ) ) {
					if( !attributenode.InnerText.Equals( string.Empty, StringComparison.InvariantCultureIgnoreCase ) ) {
						sdd.NameField = attributenode.InnerText;
					}
				}
			}
			// Count is per device and counts across all status elements under it, so names are
			// numbered 1, 2, 3 in document order. Only entries that carry a name attribute advance
			// it.
			int Count = 0;
			foreach( XmlNode childnode in node.ChildNodes ) {
				if( childnode.LocalName.Equals( StringResources.fs( 492847361 ), StringComparison.InvariantCultureIgnoreCase ) ) {
					// A new list replaces any earlier one, so if a device has two such child
					// elements, only the entries of the last one are kept.
					sdd.DeviceStatusList = new List<StatusData>();
					foreach( XmlNode deviceStatus in childnode.ChildNodes ) {
						StatusData state = new StatusData();
						foreach( XmlNode at in deviceStatus.Attributes ) {
							if( at.Name.Equals( StringResources.fs( 492847426 ), StringComparison.InvariantCultureIgnoreCase ) ) {
								state.Id = at.InnerText;
							}
							else if( at.Name.Equals( StringResources.fs( 492847435 ), StringComparison.InvariantCultureIgnoreCase ) ) {
								Count++;
								state.Name = string.Format( StringResources.fs( 492847349 ), Count, CultureResources.GetString( at.InnerText ) );
							}
							else if( at.Name.Equals( StringResources.fs( 492847332 ), StringComparison.InvariantCultureIgnoreCase ) ) {
								// A match, compared case-insensitively, sets both Default and Show
								// true; any other value sets both false. If the attribute is
								// missing, both keep their initial values.
								if( at.InnerText.Equals( StringResources.fs( 492847318 ), StringComparison.InvariantCultureIgnoreCase ) ) {
									state.Default = true;
									state.Show = true;
								}
								else {
									state.Default = false;
									state.Show = false;
								}
							}
						}
						sdd.DeviceStatusList.Add( state );
					}
				}
				else if( childnode.LocalName.Equals( StringResources.fs( 492847325 ), StringComparison.InvariantCultureIgnoreCase ) ) {
					sdd.CommandList = new List<IdName>();
					foreach( XmlNode item in childnode.ChildNodes ) {
						IdName cmd = new IdName();
						foreach( XmlNode at in item.Attributes ) {
							if( at.Name.Equals( StringResources.fs( 492847426 ), StringComparison.InvariantCultureIgnoreCase ) ) {
								// Convert.ToInt32 throws on non-numeric or out-of-range text,
								// failing the whole load.
								cmd.Id = Convert.ToInt32( at.InnerText );
							}
							else if( at.Name.Equals( StringResources.fs( 492847435 ), StringComparison.InvariantCultureIgnoreCase ) ) {
								cmd.Name = CultureResources.GetString( at.InnerText );
							}
						}
						sdd.CommandList.Add( cmd );
					}
				}
			}

			// The device is added even if none of its attributes matched.
			mCommandsClasses.Add( sdd );
		}
		return mCommandsClasses;
	}
	#endregion
	#region Declarations
	private XmlNamespaceManager xmlNamespaceManager;
	private String xmlNamespace;
	private XmlDocument XmlDoc;
	private XmlElement xmlMemberList;
	private string configFileName;
	private XmlNodeList xmlListNode;
	private List<StatusDeviceData> mCommandsClasses;
	#endregion
}
