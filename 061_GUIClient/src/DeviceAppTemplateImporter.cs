/*
 * Reads an XML device template and writes its contents into the application database for one
 * device that already exists, identified by the integer passed to the constructor. The constructor
 * accepts only documents whose root carries version "1.0". Import then runs the steps in a fixed
 * order: account code, panel fields, connection rows, customer and, only if a customer ID comes
 * back, the site. The customer and site steps reuse an existing row found by name, or insert a new
 * one and link contact persons. Those persons are resolved from /device/person elements by id.
 * Each step opens its own connection, so rows written by earlier steps stay in place when a later
 * step throws.
 */
using System;
using System.Data;
using System.Text;
using System.Xml.XPath;
using GUIClient.Properties;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;

namespace GUIClient
{
  /// <summary>
  /// Holds only the parsed document and the target device ID as state, so each Import call repeats
  /// every insert against the same device.
  /// </summary>
  internal sealed class DeviceAppTemplateImporter
  {
    private readonly IUdDbConnectionFactory appDbFactory;
    private readonly IUdFailureLog failureLog;
    /// <summary>
    /// Receives informational events when an existing customer, site or person row is reused
    /// instead of inserted.
    /// </summary>
    private readonly ILog log;
    /// <summary>
    /// The validated template; every step queries it again with a fresh navigator rather than
    /// sharing one cursor.
    /// </summary>
    private readonly XPathDocument document;
    /// <summary>
    /// Device row that every panel update, connection row, account code and site link is written
    /// against.
    /// </summary>
    private readonly int deviceIdentifier;

    internal DeviceAppTemplateImporter(IUdDbConnectionFactory appDbFactory, IUdFailureLog failureLog, ILog log, int deviceIdentifier, XPathDocument document)
    {
      this.appDbFactory = appDbFactory;
      this.failureLog = failureLog;
      this.log = log;
      XPathNavigator navigator = document.CreateNavigator().SelectSingleNode("/device/@version");
      if (navigator == null || !StringComparer.Ordinal.Equals(navigator.Value, "1.0"))
        throw new NotSupportedException();
      this.document = document;
      this.deviceIdentifier = deviceIdentifier;
    }

    /// <summary>
    /// Order matters: the site step needs the customer ID. If the customer element is missing or
    /// its name is blank, a site element is ignored entirely. An exception in any step stops the
    /// steps after it.
    /// </summary>
    internal void Import()
    {
      this.ImportAccountCode();
      this.ImportPanelDetails();
      this.ImportConnections();
      int? nullable = this.ImportCustomer();
      if (!nullable.HasValue)
        return;
      this.ImportSite(nullable.Value);
    }

    private void ImportAccountCode()
    {
      XPathNavigator navigator = this.document.CreateNavigator().SelectSingleNode("/device/account-code");
      // A missing or empty account-code element skips the insert, so no SYS_PANEL_CODE row is
      // written.
      if (navigator == null || string.IsNullOrEmpty(navigator.Value))
        return;
      using (IDbConnection connection = this.appDbFactory.CreateConnection())
      {
        using (IDbCommand command = connection.CreateCommand())
        {
          command.CommandText = "INSERT INTO SYS_PANEL_CODE (PANEL_ID, PANEL_CODE) VALUES (@ID, @CODE)";
          command.AddParameter("@ID", DbType.Int32).Value = (object) this.deviceIdentifier;
          command.AddParameter("@CODE", DbType.String, 16).Value = (object) navigator.Value;
          // Any failure of the insert is rethrown with the AccountCodeExists resource text
          // formatted with the code, keeping the original exception as the inner one. Other
          // database errors therefore show the same message.
          try
          {
            command.ExecuteNonQuery();
          }
          catch (Exception ex)
          {
            throw new InvalidOperationException(string.Format(Resources.AccountCodeExists, (object) navigator.Value), ex);
          }
        }
      }
    }

    private void ImportPanelDetails()
    {
      XPathNavigator nameNode = this.document.CreateNavigator().SelectSingleNode("/device/name");
      XPathNavigator notesNode = this.document.CreateNavigator().SelectSingleNode("/device/notes");
      XPathNavigator locationNode = this.document.CreateNavigator().SelectSingleNode("/device/location");
      XPathNavigator connectionStringNode = this.document.CreateNavigator().SelectSingleNode("/device/connection-string");
      // No connection is opened when none of the four elements exists. An element that is present
      // but empty still writes an empty string to its column.
      if (nameNode == null && notesNode == null && locationNode == null && connectionStringNode == null)
        return;
      using (IDbConnection connection = this.appDbFactory.CreateConnection())
      {
        using (IDbCommand command = connection.CreateCommand())
        {
          if (nameNode != null)
          {
            // The one command object is reused for up to four updates, so parameters from the
            // previous statement must be removed before new ones are added.
            command.Parameters.Clear();
            command.CommandText = "UPDATE $DEVICES$ SET [DISPLAYED_NAME] = @VALUE WHERE ID=@ID";
            command.AddParameter("@ID", DbType.Int32).Value = (object) this.deviceIdentifier;
            command.AddParameter("@VALUE", DbType.String, 50).Value = (object) nameNode.Value;
            command.ExecuteNonQuery();
          }
          if (notesNode != null)
          {
            command.Parameters.Clear();
            command.CommandText = "UPDATE $DEVICES$ SET [NOTES] = @VALUE WHERE ID=@ID";
            command.AddParameter("@ID", DbType.Int32).Value = (object) this.deviceIdentifier;
            // The parameter size follows the notes text length, so notes are not cut to a fixed
            // width the way the name and location (50) are.
            command.AddParameter("@VALUE", DbType.String, notesNode.Value.Length).Value = (object) notesNode.Value;
            command.ExecuteNonQuery();
          }
          if (locationNode != null)
          {
            command.Parameters.Clear();
            command.CommandText = "UPDATE $DEVICES$ SET [LOCATION] = @VALUE WHERE ID=@ID";
            command.AddParameter("@ID", DbType.Int32).Value = (object) this.deviceIdentifier;
            command.AddParameter("@VALUE", DbType.String, 50).Value = (object) locationNode.Value;
            command.ExecuteNonQuery();
          }
          if (connectionStringNode != null)
          {
            // The connection string is stored as Base64 of UTF-8 text. It is decoded and passed
            // through Utilities.EncodeStringParameters, and the resulting bytes go into a 256-byte
            // binary parameter. Invalid Base64 throws FormatException after the earlier updates in
            // this method have already run.
            byte[] bytes = Convert.FromBase64String(connectionStringNode.Value);
            byte[] parameters = Utilities.EncodeStringParameters(Encoding.UTF8.GetString(bytes));
            command.Parameters.Clear();
            command.CommandText = "UPDATE $DEVICES$ SET [CONNECT_PARAMETERS] = @VALUE WHERE ID=@ID";
            command.AddParameter("@ID", DbType.Int32).Value = (object) this.deviceIdentifier;
            command.AddParameter("@VALUE", DbType.Binary, 256).Value = (object) parameters;
            command.ExecuteNonQuery();
          }
        }
      }
    }

    private void ImportConnections()
    {
      XPathNodeIterator xpathNodeIterator = this.document.CreateNavigator().Select("/device/connection");
      // Without any connection elements no database connection is opened.
      if (xpathNodeIterator.Count == 0)
        return;
      using (IDbConnection connection = this.appDbFactory.CreateConnection())
      {
        using (IDbCommand command = connection.CreateCommand())
        {
          // One command is built and prepared once. DEVICE_ID stays fixed while the other four
          // parameter values are overwritten for each connection element before each execute.
          command.CommandText = "INSERT INTO [CONNECTIONS] (DEVICE_ID, DESCRIPTION, URI, DEF, OH_CALLBACK) VALUES (@ID, @DESC, @URI, @DEF, @OH)";
          command.AddParameter("@ID", DbType.Int32).Value = (object) this.deviceIdentifier;
          IDbDataParameter parameter1 = command.AddParameter("@DESC", DbType.String, 50);
          IDbDataParameter parameter2 = command.AddParameter("@URI", DbType.String, 300);
          IDbDataParameter parameter3 = command.AddParameter("@DEF", DbType.Boolean);
          IDbDataParameter parameter4 = command.AddParameter("@OH", DbType.Boolean);
          command.Prepare();
          foreach (XPathNavigator node in xpathNodeIterator)
          {
            XPathNavigator navigator = node.SelectSingleNode("description");
            // Description is optional and becomes DBNull when absent. The uri, def and oh children
            // are required: a missing one makes SelectSingleNode return null and the member access
            // throws.
            parameter1.Value = navigator != null ? (object) navigator.Value : (object) DBNull.Value;
            parameter2.Value = (object) node.SelectSingleNode("uri").Value;
            // ValueAsBoolean accepts xs:boolean text ("true", "false", "1", "0"); anything else
            // throws FormatException.
            parameter3.Value = (object) node.SelectSingleNode("def").ValueAsBoolean;
            parameter4.Value = (object) node.SelectSingleNode("oh").ValueAsBoolean;
            command.ExecuteNonQuery();
          }
        }
      }
    }

    /// <summary>
    /// Returns null when there is no customer element or its name is empty after trimming.
    /// Otherwise it returns the ID of the first customer whose FULL_NAME equals the trimmed name,
    /// or of a newly inserted one.
    /// </summary>
    private int? ImportCustomer()
    {
      XPathNavigator customerNode = this.document.CreateNavigator().SelectSingleNode("/device/customer");
      if (customerNode == null)
        return new int?();
      XPathNavigator nameNode = customerNode.SelectSingleNode("name");
      string name = nameNode != null ? nameNode.Value.Trim() : (string) null;
      if (string.IsNullOrEmpty(name))
        return new int?();
      using (IDbConnection connection = this.appDbFactory.CreateConnection())
      {
        using (IDbCommand command = connection.CreateCommand())
        {
          command.CommandText = "SELECT TOP (1) ID FROM [SYS_CUSTOMER] WHERE FULL_NAME=@NAME";
          command.AddParameter("@NAME", DbType.String, 50).Value = (object) name;
          object obj = command.ExecuteScalar();
          // For an existing customer no fields are updated and no persons are linked; only its ID
          // is returned.
          if (obj != null && obj != DBNull.Value)
          {
            this.log.Add(new LogEvent(15271056, this.log.DefaultComponent, UdLogSeverity.Information, string.Format("Customer '{0}' exists as #{1}", (object) name, obj)));
            // Unboxing with (int) requires the ID column to come back as a 32-bit integer.
            return new int?((int) obj);
          }
          command.Parameters.Clear();
          // Each optional field follows the same rule: a missing element becomes DBNull, while a
          // present but empty element is stored as an empty string after Trim.
          command.CommandText = "INSERT INTO [SYS_CUSTOMER] (NUMBER, FULL_NAME, ADDRESS, ZIP_CODE, CITY, COUNTRY, PHONE, FAX, EMAIL, NOTES) VALUES (@NUMBER, @FULL_NAME, @ADDRESS, @ZIP_CODE, @CITY, @COUNTRY, @PHONE, @FAX, @EMAIL, @NOTES)";
          command.AddParameter("@FULL_NAME", DbType.String, 50).Value = (object) name;
          XPathNavigator numberNode = customerNode.SelectSingleNode("number");
          string number = numberNode != null ? numberNode.Value.Trim() : (string) null;
          command.AddParameter("@NUMBER", DbType.String, 50).Value = number == null ? (object) DBNull.Value : (object) number;
          XPathNavigator addressNode = customerNode.SelectSingleNode("address");
          string address = addressNode != null ? addressNode.Value.Trim() : (string) null;
          command.AddParameter("@ADDRESS", DbType.String, 50).Value = address == null ? (object) DBNull.Value : (object) address;
          XPathNavigator cityNode = customerNode.SelectSingleNode("city");
          string city = cityNode != null ? cityNode.Value.Trim() : (string) null;
          command.AddParameter("@CITY", DbType.String, 50).Value = city == null ? (object) DBNull.Value : (object) city;
          XPathNavigator zipCodeNode = customerNode.SelectSingleNode("zipcode");
          string zipCode = zipCodeNode != null ? zipCodeNode.Value.Trim() : (string) null;
          command.AddParameter("@ZIP_CODE", DbType.String, 10).Value = zipCode == null ? (object) DBNull.Value : (object) zipCode;
          XPathNavigator countryNode = customerNode.SelectSingleNode("country");
          string country = countryNode != null ? countryNode.Value.Trim() : (string) null;
          command.AddParameter("@COUNTRY", DbType.String, 50).Value = country == null ? (object) DBNull.Value : (object) country;
          XPathNavigator phoneNode = customerNode.SelectSingleNode("phone");
          string phone = phoneNode != null ? phoneNode.Value.Trim() : (string) null;
          command.AddParameter("@PHONE", DbType.String, 20).Value = phone == null ? (object) DBNull.Value : (object) phone;
          XPathNavigator faxNode = customerNode.SelectSingleNode("fax");
          string fax = faxNode != null ? faxNode.Value.Trim() : (string) null;
          command.AddParameter("@FAX", DbType.String, 20).Value = fax == null ? (object) DBNull.Value : (object) fax;
          XPathNavigator emailNode = customerNode.SelectSingleNode("e-mail");
          string email = emailNode != null ? emailNode.Value.Trim() : (string) null;
          command.AddParameter("@EMAIL", DbType.String, 50).Value = email == null ? (object) DBNull.Value : (object) email;
          XPathNavigator notesNode = customerNode.SelectSingleNode("notes");
          string notes = notesNode != null ? notesNode.Value.Trim() : (string) null;
          // The notes size is the trimmed length, or 1 when there are no notes and the value is
          // DBNull.
          IDbDataParameter dataParameter = command.AddParameter("@NOTES", DbType.String, notes != null ? notes.Length : 1);
          dataParameter.Value = notes == null ? (object) DBNull.Value : (object) notes;
          command.ExecuteNonQuery();
          command.Parameters.Clear();
          // @@IDENTITY on the same connection yields the identity just generated by the insert. It
          // comes back as a numeric value, hence Convert.ToInt32 rather than a cast.
          command.CommandText = "SELECT @@IDENTITY";
          obj = command.ExecuteScalar();
          int customerId = Convert.ToInt32(obj);
          // Each person child's text is an id looked up among /device/person elements. Assigning
          // the returned int? to object boxes an empty result to null, so unresolved or nameless
          // persons are skipped without a link.
          foreach (XPathNavigator node in customerNode.Select("person"))
          {
            // ImportPerson replaces the command's text and parameters, which is why they are
            // cleared and set again before the link insert.
            obj = this.ImportPerson(command, node.Value);
            if (obj != null)
            {
              command.Parameters.Clear();
              command.CommandText = "INSERT INTO [SYS_CUSTOMER_CONTACT_PERSON] (CUSTOMER_ID, CONTACT_PERSON_ID) VALUES (@CUSTOMER, @PERSON)";
              command.AddParameter("@CUSTOMER", DbType.Int32).Value = (object) customerId;
              command.AddParameter("@PERSON", DbType.Int32).Value = obj;
              command.ExecuteNonQuery();
            }
          }
          return new int?(customerId);
        }
      }
    }

    /// <summary>
    /// Looks up the site by name among the sites already linked to this customer. For example, a
    /// site "North" that exists only under another customer is not found, so a second "North" row
    /// is inserted for this customer. The device is linked to the site in both cases.
    /// </summary>
    private void ImportSite(int customerId)
    {
      XPathNavigator siteNode = this.document.CreateNavigator().SelectSingleNode("/device/site");
      if (siteNode == null)
        return;
      XPathNavigator nameNode = siteNode.SelectSingleNode("name");
      string name = nameNode != null ? nameNode.Value.Trim() : (string) null;
      // A site element without a non-blank name is skipped, so the device gets no site link.
      if (string.IsNullOrEmpty(name))
        return;
      using (IDbConnection connection = this.appDbFactory.CreateConnection())
      {
        using (IDbCommand command = connection.CreateCommand())
        {
          command.CommandText = "SELECT TOP (1) S.ID FROM [SYS_SITE] S LEFT JOIN [SYS_CUSTOMER_SITE] CS ON S.ID=CS.SITE_ID WHERE CS.CUSTOMER_ID=@CUSTOMER AND S.NAME=@NAME";
          command.AddParameter("@CUSTOMER", DbType.Int32).Value = (object) customerId;
          command.AddParameter("@NAME", DbType.String, 50).Value = (object) name;
          object anObject = command.ExecuteScalar();
          // True when the lookup returned nothing. It decides both the insert of the site row and,
          // below, the customer link and person import.
          bool isNew = anObject == null || anObject == DBNull.Value;
          if (isNew)
          {
            this.log.Add(new LogEvent(15270912, this.log.DefaultComponent, UdLogSeverity.Information, "Site '" + name + "' does not exists - importing"));
            command.Parameters.Clear();
            command.CommandText = "INSERT INTO [SYS_SITE] (NAME, ADDRESS, ZIP_CODE, CITY, COUNTRY, PHONE, FAX, EMAIL, NOTES) VALUES (@NAME, @ADDRESS, @ZIP_CODE, @CITY, @COUNTRY, @PHONE, @FAX, @EMAIL, @NOTES)";
            command.AddParameter("@NAME", DbType.String, 50).Value = (object) name;
            XPathNavigator addressNode = siteNode.SelectSingleNode("address");
            string address = addressNode != null ? addressNode.Value.Trim() : (string) null;
            command.AddParameter("@ADDRESS", DbType.String, 50).Value = address == null ? (object) DBNull.Value : (object) address;
            XPathNavigator zipCodeNode = siteNode.SelectSingleNode("zipcode");
            string zipCode = zipCodeNode != null ? zipCodeNode.Value.Trim() : (string) null;
            command.AddParameter("@ZIP_CODE", DbType.String, 10).Value = zipCode == null ? (object) DBNull.Value : (object) zipCode;
            XPathNavigator cityNode = siteNode.SelectSingleNode("city");
            string city = cityNode != null ? cityNode.Value.Trim() : (string) null;
            command.AddParameter("@CITY", DbType.String, 50).Value = city == null ? (object) DBNull.Value : (object) city;
            XPathNavigator countryNode = siteNode.SelectSingleNode("country");
            string country = countryNode != null ? countryNode.Value.Trim() : (string) null;
            command.AddParameter("@COUNTRY", DbType.String, 50).Value = country == null ? (object) DBNull.Value : (object) country;
            XPathNavigator phoneNode = siteNode.SelectSingleNode("phone");
            string phone = phoneNode != null ? phoneNode.Value.Trim() : (string) null;
            command.AddParameter("@PHONE", DbType.String, 20).Value = phone == null ? (object) DBNull.Value : (object) phone;
            XPathNavigator faxNode = siteNode.SelectSingleNode("fax");
            string fax = faxNode != null ? faxNode.Value.Trim() : (string) null;
            command.AddParameter("@FAX", DbType.String, 20).Value = fax == null ? (object) DBNull.Value : (object) fax;
            XPathNavigator emailNode = siteNode.SelectSingleNode("e-mail");
            string email = emailNode != null ? emailNode.Value.Trim() : (string) null;
            command.AddParameter("@EMAIL", DbType.String, 50).Value = email == null ? (object) DBNull.Value : (object) email;
            XPathNavigator notesNode = siteNode.SelectSingleNode("notes");
            string notes = notesNode != null ? notesNode.Value.Trim() : (string) null;
            // Same notes sizing as for customers: trimmed length, or 1 when the value is DBNull.
            IDbDataParameter dataParameter = command.AddParameter("@NOTES", DbType.String, notes != null ? notes.Length : 1);
            dataParameter.Value = notes == null ? (object) DBNull.Value : (object) notes;
            command.ExecuteNonQuery();
            command.Parameters.Clear();
            command.CommandText = "SELECT @@IDENTITY";
            // anObject now holds the new identity instead of the lookup result, so the conversion
            // below works for both paths.
            anObject = command.ExecuteScalar();
          }
          int siteId = Convert.ToInt32(anObject);
          // Only a newly inserted site gets linked to the customer and gets contact persons. An
          // existing site already has its customer link and keeps its persons unchanged.
          if (isNew)
          {
            command.Parameters.Clear();
            command.CommandText = "INSERT INTO [SYS_CUSTOMER_SITE] (CUSTOMER_ID, SITE_ID) VALUES (@CUSTOMER, @SITE)";
            command.AddParameter("@CUSTOMER", DbType.Int32).Value = (object) customerId;
            command.AddParameter("@SITE", DbType.Int32).Value = (object) siteId;
            command.ExecuteNonQuery();
            XPathNodeIterator xpathNodeIterator = siteNode.Select("person");
            while (xpathNodeIterator.MoveNext())
            {
              // Same resolution as for customer persons: an empty int? boxes to null and no
              // SYS_SITE_CONTACT_PERSON row is written.
              anObject = this.ImportPerson(command, xpathNodeIterator.Current.Value);
              if (anObject != null)
              {
                command.Parameters.Clear();
                command.CommandText = "INSERT INTO [SYS_SITE_CONTACT_PERSON] (SITE_ID, CONTACT_PERSON_ID) VALUES (@SITE, @PERSON)";
                command.AddParameter("@SITE", DbType.Int32).Value = (object) siteId;
                command.AddParameter("@PERSON", DbType.Int32).Value = anObject;
                command.ExecuteNonQuery();
              }
            }
          }
          // Runs for both new and existing sites, adding one SYS_SITE_PANEL row per import.
          command.Parameters.Clear();
          command.CommandText = "INSERT INTO [SYS_SITE_PANEL] (SITE_ID, PANEL_ID) VALUES (@SITE, @DEVICE)";
          command.AddParameter("@SITE", DbType.Int32).Value = (object) siteId;
          command.AddParameter("@DEVICE", DbType.Int32).Value = (object) this.deviceIdentifier;
          command.ExecuteNonQuery();
        }
      }
    }

    /// <summary>
    /// Works on the caller's command and overwrites its text and parameters, so callers must reset
    /// the command before reusing it. Returns null when no /device/person has a matching id
    /// attribute or the person's name is blank. Otherwise it returns the first existing contact
    /// with that name, or a newly inserted one.
    /// </summary>
    private int? ImportPerson(IDbCommand command, string personId)
    {
      // The id is placed inside the XPath literal between single quotes.
      XPathNavigator personNode = this.document.CreateNavigator().SelectSingleNode(string.Format("/device/person[@id='{0}']", (object) personId));
      if (personNode == null)
        return new int?();
      XPathNavigator nameNode = personNode.SelectSingleNode("name");
      string name = nameNode != null ? nameNode.Value.Trim() : (string) null;
      if (string.IsNullOrEmpty(name))
        return new int?();
      command.Parameters.Clear();
      command.CommandText = "SELECT TOP (1) ID FROM [SYS_CONTACT_PERSON] WHERE NAME=@NAME";
      command.AddParameter("@NAME", DbType.String, 50).Value = (object) name;
      object obj = command.ExecuteScalar();
      // An existing contact is reused by name alone; its phone and other fields are not updated.
      if (obj != null && obj != DBNull.Value)
      {
        this.log.Add(new LogEvent(15270912, this.log.DefaultComponent, UdLogSeverity.Information, string.Format("Person '{0}' exists as #{1}", (object) name, obj)));
        return new int?((int) obj);
      }
      command.Parameters.Clear();
      command.CommandText = "INSERT INTO [SYS_CONTACT_PERSON] (NAME, PHONE, MOBILE, FAX, EMAIL, NOTES, CALLING_PRIORITY) VALUES (@NAME, @PHONE, @MOBILE, @FAX, @EMAIL, @NOTES, @CALLING_PRIORITY)";
      command.AddParameter("@NAME", DbType.String, 50).Value = (object) name;
      XPathNavigator phoneNode = personNode.SelectSingleNode("phone");
      string phone = phoneNode != null ? phoneNode.Value.Trim() : (string) null;
      command.AddParameter("@PHONE", DbType.String, 50).Value = phone == null ? (object) DBNull.Value : (object) phone;
      XPathNavigator mobileNode = personNode.SelectSingleNode("mobile");
      string mobile = mobileNode != null ? mobileNode.Value.Trim() : (string) null;
      command.AddParameter("@MOBILE", DbType.String, 50).Value = mobile == null ? (object) DBNull.Value : (object) mobile;
      XPathNavigator faxNode = personNode.SelectSingleNode("fax");
      string fax = faxNode != null ? faxNode.Value.Trim() : (string) null;
      command.AddParameter("@FAX", DbType.String, 50).Value = fax == null ? (object) DBNull.Value : (object) fax;
      // The person's e-mail is read from an element named "email", whereas the customer and site
      // steps read "e-mail".
      XPathNavigator emailNode = personNode.SelectSingleNode("email");
      string email = emailNode != null ? emailNode.Value.Trim() : (string) null;
      command.AddParameter("@EMAIL", DbType.String, 50).Value = email == null ? (object) DBNull.Value : (object) email;
      XPathNavigator notesNode = personNode.SelectSingleNode("notes");
      string notes = notesNode != null ? notesNode.Value.Trim() : (string) null;
      IDbDataParameter dataParameter = command.AddParameter("@NOTES", DbType.String, notes != null ? notes.Length : 1);
      dataParameter.Value = notes == null ? (object) DBNull.Value : (object) notes;
      // Calling priority is always stored as DBNull for imported persons.
      command.AddParameter("@CALLING_PRIORITY", DbType.Int32).Value = (object) DBNull.Value;
      command.ExecuteNonQuery();
      command.Parameters.Clear();
      command.CommandText = "SELECT @@IDENTITY";
      obj = command.ExecuteScalar();
      // The identity is converted with Convert.ToInt32 for the same reason as in the customer
      // insert.
      return new int?(Convert.ToInt32(obj));
    }
  }
}
