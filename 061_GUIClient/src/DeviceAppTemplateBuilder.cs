/*
 * Writes an XML "device" template describing one panel. Prepare opens the document and a root
 * element carrying the version, then runs three steps in a fixed order: panel settings, connection
 * rows from the CONNECTIONS table, then customer, site and contact persons. Customer and site
 * elements list their contacts only by "p-{id}" reference. A dictionary shared across those steps
 * collects each referenced person, and one full person element per id is then written after both.
 * Prepare writes StartDocument itself, so it fits only a writer that has not written anything yet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using ConfigurationConfig.Customers;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

namespace GUIClient
{
	internal sealed class DeviceAppTemplateBuilder
	{
		private readonly IUdDbConnectionFactory appDbFactory;

		private readonly IUdFailureLog failureLog;

		private readonly IUdAuthorizationParametersHelper authorizationHelper;

		private readonly SysPanelData panelData;

		private readonly XmlWriter writer;

		private readonly Version version;

		/// <summary>
		/// This is the only version Prepare accepts, and it is matched by Version equality. new
		/// Version(1, 0) matches, but new Version(1, 0, 0) does not, because its Build is 0 rather
		/// than -1.
		/// </summary>
		internal static Version DefaultVersion = new Version(1, 0);

		internal DeviceAppTemplateBuilder(IUdDbConnectionFactory appDbFactory, IUdFailureLog failureLog, IUdAuthorizationParametersHelper authorizationHelper, SysPanelData panelData, XmlWriter writer, Version version)
		{
			this.appDbFactory = appDbFactory;
			this.failureLog = failureLog;
			this.authorizationHelper = authorizationHelper;
			this.panelData = panelData;
			this.version = version;
			this.writer = writer;
		}

		internal void Prepare()
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("device");
			writer.WriteAttributeString("version", version.ToString());
			// By the time an unsupported version throws, the root element and its version
			// attribute are already written, so the writer holds a partial document.
			if (version == DefaultVersion)
			{
				ExportSettings();
				ExportConnections();
				ExportCustomerAndSite();
			}
			else
			{
				throw new NotSupportedException(string.Format("Template version {0} is not supported.", version));
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
		}

		private void ExportSettings()
		{
			// Id.Value throws when the panel has no Id. The same id is also used for the
			// connection query and the site lookup.
			IUdConfigurationParameters udConfigurationParameters = authorizationHelper.Read(panelData.Id.Value);
			writer.WriteElementString("type", panelData.PanelType.ToString());
			if (panelData.Name != null)
			{
				writer.WriteElementString("name", panelData.Name);
			}
			if (panelData.Notes != null)
			{
				writer.WriteElementString("notes", panelData.Notes);
			}
			if (panelData.Location != null)
			{
				writer.WriteElementString("location", panelData.Location);
			}
			// The account code is skipped when null or empty, while name, notes and location are
			// skipped only when null, so empty strings still produce elements.
			if (!string.IsNullOrEmpty(udConfigurationParameters.AccountCode))
			{
				writer.WriteElementString("account-code", udConfigurationParameters.AccountCode);
			}
			if (udConfigurationParameters.ConnectionString != null)
			{
				// The connection string is stored as Base64 of its UTF-8 bytes, for example "ab"
				// becomes "YWI=", so readers must decode it.
				byte[] bytes = Encoding.UTF8.GetBytes(udConfigurationParameters.ConnectionString);
				writer.WriteElementString("connection-string", Convert.ToBase64String(bytes));
			}
		}

		private void ExportConnections()
		{
			using IDbConnection dbConnection = appDbFactory.CreateConnection();
			using IDbCommand dbCommand = dbConnection.CreateCommand();
			dbCommand.CommandText = "SELECT DESCRIPTION, URI, DEF, OH_CALLBACK FROM [CONNECTIONS] WHERE DEVICE_ID=@ID";
			dbCommand.AddParameter("@ID", DbType.Int32).Value = panelData.Id;
			using IDataReader dataReader = dbCommand.ExecuteReader();
			// Column ordinals are looked up once, before the loop, and reused for every row.
			int ordinal = dataReader.GetOrdinal("DESCRIPTION");
			int ordinal2 = dataReader.GetOrdinal("URI");
			int ordinal3 = dataReader.GetOrdinal("DEF");
			int ordinal4 = dataReader.GetOrdinal("OH_CALLBACK");
			while (dataReader.Read())
			{
				try
				{
					// Parsing and all column reads happen before WriteStartElement. A row with a
					// bad URI or a null flag therefore throws before any of its output is written,
					// and it is skipped.
					Uri uri = new Uri(dataReader.GetString(ordinal2));
					string text = (dataReader.IsDBNull(ordinal) ? null : dataReader.GetString(ordinal));
					bool boolean = dataReader.GetBoolean(ordinal3);
					bool boolean2 = dataReader.GetBoolean(ordinal4);
					writer.WriteStartElement("connection");
					writer.WriteElementString("uri", uri.ToString());
					writer.WriteElementString("def", XmlConvert.ToString(boolean));
					writer.WriteElementString("oh", XmlConvert.ToString(boolean2));
					if (text != null)
					{
						writer.WriteElementString("description", text);
					}
					writer.WriteEndElement();
				}
				catch (Exception ex)
				{
					// A failed row is dropped either way, and it is recorded only when logging is
					// on.
					if (failureLog.LogOn)
					{
						failureLog.Write(string.Format("GUIClient.DeviceAppTemplateBuilder.ExportConnections() FAILED. Exception: {0}", ex));
					}
				}
			}
		}

		private void ExportCustomerAndSite()
		{
			// Single requires exactly one entry for the one id passed. A null site in that entry
			// means no customer, site or person elements are written.
			KeyValuePair<int, SiteData> keyValuePair = SiteData.ReadPanelSiteList(appDbFactory, Enumerable.Repeat(panelData.Id.Value, 1)).Single();
			SiteData siteData = ((keyValuePair.Value != null) ? SiteData.GetSite(appDbFactory, keyValuePair.Value.Id.Value, noTags: false) : null);
			if (siteData != null)
			{
				CustomerData customerData = CustomerData.ReadSiteCustomerAssigment(appDbFactory, siteData.Id.Value, true, true);
				if (customerData != null)
				{
					// Keyed by person id, so a contact attached to both the customer and the site
					// gets one full element.
					Dictionary<int, ContactPersonData> dictionary = new Dictionary<int, ContactPersonData>();
					ExportCustomer(customerData, dictionary);
					ExportSite(siteData, dictionary);
					ExportPersons(dictionary);
				}
			}
		}

		private void ExportCustomer(CustomerData customer, IDictionary<int, ContactPersonData> persons)
		{
			writer.WriteStartElement("customer");
			WriteNonEmptyElement("name", customer.FullName);
			WriteNonEmptyElement("number", customer.Number);
			WriteNonEmptyElement("country", customer.Country);
			WriteNonEmptyElement("city", customer.City);
			WriteNonEmptyElement("address", customer.Address);
			WriteNonEmptyElement("zipcode", customer.ZipCode);
			WriteNonEmptyElement("e-mail", customer.Email);
			WriteNonEmptyElement("fax", customer.Fax);
			WriteNonEmptyElement("phone", customer.Phone);
			WriteNonEmptyElement("notes", customer.Notes);
			ExportPersons(customer.ContactPersons, persons);
			writer.WriteEndElement();
		}

		private void ExportSite(SiteData site, IDictionary<int, ContactPersonData> persons)
		{
			writer.WriteStartElement("site");
			WriteNonEmptyElement("name", site.Name);
			WriteNonEmptyElement("country", site.Country);
			WriteNonEmptyElement("city", site.City);
			WriteNonEmptyElement("address", site.Address);
			WriteNonEmptyElement("zipcode", site.ZipCode);
			WriteNonEmptyElement("e-mail", site.Email);
			WriteNonEmptyElement("fax", site.Fax);
			WriteNonEmptyElement("phone", site.Phone);
			WriteNonEmptyElement("notes", site.Notes);
			ExportPersons(site.ContactPersons, persons);
			writer.WriteEndElement();
		}

		/// <summary>
		/// An Id of 42 gives "p-42". The reference text and the person's id attribute both come
		/// from here, so they always match.
		/// </summary>
		private static string PersonIdentifier(ContactPersonData person)
		{
			return string.Format("p-{0}", person.Id);
		}

		private void ExportPersons(IEnumerable<ContactPersonData> contacts, IDictionary<int, ContactPersonData> persons)
		{
			if (contacts == null)
			{
				return;
			}
			foreach (ContactPersonData contact in contacts)
			{
				// Contacts without an Id are neither referenced nor collected.
				if (contact.Id.HasValue)
				{
					writer.WriteElementString("person", PersonIdentifier(contact));
					// The first copy seen is kept, so the customer's copy wins over the site's.
					if (!persons.ContainsKey(contact.Id.Value))
					{
						persons.Add(contact.Id.Value, contact);
					}
				}
			}
		}

		private void ExportPersons(IDictionary<int, ContactPersonData> persons)
		{
			// These elements are written after customer and site as direct children of the device
			// element, in the dictionary's enumeration order.
			foreach (ContactPersonData value in persons.Values)
			{
				writer.WriteStartElement("person");
				writer.WriteAttributeString("id", PersonIdentifier(value));
				WriteNonEmptyElement("name", value.Name);
				WriteNonEmptyElement("mobile", value.Mobile);
				WriteNonEmptyElement("phone", value.Phone);
				WriteNonEmptyElement("email", value.Email);
				WriteNonEmptyElement("notes", value.Notes);
				WriteNonEmptyElement("fax", value.Fax);
				writer.WriteEndElement();
			}
		}

		private void WriteNonEmptyElement(string localName, string value)
		{
			// Null and empty values both leave the element out entirely.
			if (!string.IsNullOrEmpty(value))
			{
				writer.WriteElementString(localName, value);
			}
		}
	}
}
