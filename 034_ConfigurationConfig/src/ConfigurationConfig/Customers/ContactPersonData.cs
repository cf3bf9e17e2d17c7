/*
 * Holds one contact person's fields and tag list, and reads, lists, saves and deletes contacts in
 * the KoppKontaktperson table and its RalleniaContactPersonTags link table through ADO.NET
 * commands. Reading goes through LoadContactDetails, which both GetContactPerson and
 * LoadAllContactDetails call with a transaction; it fills the fields first and then appends the
 * linked tags. StoreContactPerson updates or inserts the row, then deletes all tag links for that
 * id and re-adds one per entry in Tags through AddTag. Null text columns are read as empty
 * strings, and empty strings are written back as database nulls, so the two directions match.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ConfigurationConfig.Api;

using UdPluginApi.Framework;

using ZalvaRel.Extensions;

namespace ConfigurationConfig.Customers
{
  using UdPluginApi;

  public class ContactPersonData
  {
    /// <summary>
    /// Created once and never replaced; LoadContactDetails appends to it without clearing, so
    /// loading into an instance that already has tags repeats them.
    /// </summary>
    private readonly IList<TagData> tags = new List<TagData>();
    private int? id;
    private string name;
    private string mobile;
    private string phone;
    private string fax;
    private string email;
    private string notes;

    public ContactPersonData()
    {
    }

    public int? Id
    {
      get { return this.id; }
      set { this.id = value; }
    }

    public string Name
    {
      get { return this.name; }
      set { this.name = value; }
    }

    public string Mobile
    {
      get { return this.mobile; }
      set { this.mobile = value; }
    }

    public string Phone
    {
      get { return this.phone; }
      set { this.phone = value; }
    }

    public string Fax
    {
      get { return this.fax; }
      set { this.fax = value; }
    }

    public string Email
    {
      get { return this.email; }
      set { this.email = value; }
    }

    public string Notes
    {
      get { return this.notes; }
      set { this.notes = value; }
    }

    public IList<TagData> Tags
    {
      get { return this.tags; }
    }

    /// <summary>
    /// Contacts without an Id are skipped, and a connection and transaction are opened only when
    /// the first contact with an Id is found, then shared by every later load; if no contact has an
    /// Id, no connection is made. The bool returned by each load is ignored.
    /// </summary>
    internal static void LoadAllContactDetails(IUdDbConnectionFactory setDbFactory, IList<ContactPersonData> contacts)
    {
      IDbConnection connection = null;
      IDbTransaction transaction = null;

      try
      {
        for (int i = 0; i < contacts.Count; i++)
        {
          ContactPersonData contact = contacts[i];
          if (contact.Id.HasValue)
          {
            if (connection == null)
            {
              connection = setDbFactory.CreateConnection();
            }

            if (transaction == null)
            {
              transaction = connection.BeginTransaction();
            }

            LoadContactDetails(transaction, contact.Id.Value, contacts[i]);
          }
        }
      }
      finally
      {
        // Disposal happens in finally, so both objects are released even when a load throws
        // partway through the list.
        if (transaction != null)
        {
          transaction.Dispose();
        }

        if (connection != null)
        {
          connection.Dispose();
        }
      }
    }

    /// <summary>
    /// The order is name, phone, mobile, fax, email; it differs from the property order, and Id,
    /// Notes and Tags are left out.
    /// </summary>
    public string[] ToStringArray()
    {
      return new string[] { this.name, this.phone, this.mobile, this.fax, this.email };
    }

    public static List<NameIdPair> GetAllContacts(IUdDbConnectionFactory appDbFactory)
    {
      List<NameIdPair> contactPersons = new List<NameIdPair>();
      using (IDbConnection dbConnection = appDbFactory.CreateConnection())
      {
        using (IDbCommand cmd = dbConnection.CreateCommand())
        {
          // Rows come back sorted by Nummer, not by Id.
          cmd.CommandText = "SELECT Id, Namn FROM KoppKontaktperson ORDER BY Nummer";
          using (IDataReader reader = cmd.ExecuteReader())
          {
            while (reader.Read())
            {
              // A null Namn becomes an empty string; the id comes from column 0 and is passed
              // second.
              NameIdPair contactPerson = new NameIdPair(reader.IsDBNull(1) ? string.Empty : reader.GetString(1), reader.GetInt32(0));
              contactPersons.Add(contactPerson);
            }
          }
        }
      }

      return contactPersons;
    }

    /// <summary>
    /// When no row matches id, the returned object has only Id set and every other field null,
    /// because LoadContactDetails sets Id before it queries and returns early on a miss.
    /// </summary>
    public static ContactPersonData GetContactPerson(IUdDbConnectionFactory appDbFactory, int id)
    {
      using (IDbConnection dbConnection = appDbFactory.CreateConnection())
      {
        using (IDbTransaction dbTransaction = dbConnection.BeginTransaction())
        {
          ContactPersonData resultContactPerson = new ContactPersonData();
          LoadContactDetails(dbTransaction, id, resultContactPerson);

          dbTransaction.Commit();
          return resultContactPerson;
        }
      }
    }

    /// <summary>
    /// Returns false when no KoppKontaktperson row has this id; in that case the tag query is
    /// skipped and only Id has been written to the target.
    /// </summary>
    internal static bool LoadContactDetails(IDbTransaction dbTransaction, int id, ContactPersonData resultContactPerson)
    {
      IDbConnection dbConnection = dbTransaction.Connection;

      /* getContactPerson */
      resultContactPerson.Id = id;
      using (IDbCommand cmd = dbConnection.CreateCommand())
      {
        cmd.Transaction = dbTransaction;
        cmd.CommandText = "SELECT Namn, Telefon, Mobil, Fax, EPost, Anteckning FROM KoppKontaktperson WHERE Id = @contactId";
        cmd.AddParameter("@contactId", DbType.Int32).Value = id;

        using (IDataReader reader = cmd.ExecuteReader())
        {
          if (reader.Read())
          {
            // Namn is read with no IsDBNull check, unlike the other five columns.
            resultContactPerson.Name = reader.GetString(0);
            resultContactPerson.Phone = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
            resultContactPerson.Mobile = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
            resultContactPerson.Fax = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
            resultContactPerson.Email = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
            resultContactPerson.Notes = reader.IsDBNull(5) ? string.Empty : reader.GetString(5);
          }
          else
          {
            return false;
          }
        }
      }

      /* indexRalleniaContactPersonTags */
      if (resultContactPerson.Tags != null)
      {
        // Found tags are appended to the existing list; each link row adds one TagData.
        using (IDbCommand cmd = dbConnection.CreateCommand())
        {
          cmd.Transaction = dbTransaction;
          cmd.CommandText = "SELECT t.id, t.tag FROM dbo.Tags t INNER JOIN RalleniaContactPersonTags ct ON ct.RalleniaTagsId = t.id WHERE ct.RalleniaKoppContactPersonId = @contactId";
          cmd.AddParameter("@contactId", DbType.Int32).Value = id;
          using (IDataReader reader = cmd.ExecuteReader())
          {
            while (reader.Read())
            {
              TagData tagData = new TagData(reader.GetInt32(0), reader.GetString(1));
              resultContactPerson.Tags.Add(tagData);
            }
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Parameters are added once and shared by the UPDATE and the INSERT. Example: Id is 42 but row
    /// 42 no longer exists, so the UPDATE affects 0 rows, the INSERT runs, and Id becomes the new
    /// identity; the returned value is that new id, or 0 if Id is still null.
    /// </summary>
    public static int StoreContactPerson(IUdDbConnectionFactory appDbFactory, ContactPersonData contactPerson)
    {
      using (IDbConnection dbConnection = appDbFactory.CreateConnection())
      {
        using (IDbCommand cmd = dbConnection.CreateCommand())
        {
          /* Attempt to update contactperson */
          int rowsAffected = 0;

          /* updateContactPerson */
          cmd.AddParameter("@namn", DbType.String).Value = contactPerson.Name;
          // Null and empty strings both become DBNull; Name on the line above is passed as it is.
          cmd.AddParameter("@telefon", DbType.String).Value = (!string.IsNullOrEmpty(contactPerson.Phone)) ? contactPerson.Phone : (object)DBNull.Value;
          cmd.AddParameter("@mobil", DbType.String).Value = (!string.IsNullOrEmpty(contactPerson.Mobile)) ? contactPerson.Mobile : (object)DBNull.Value;
          cmd.AddParameter("@fax", DbType.String).Value = (!string.IsNullOrEmpty(contactPerson.Fax)) ? contactPerson.Fax : (object)DBNull.Value;
          cmd.AddParameter("@ePost", DbType.String).Value = (!string.IsNullOrEmpty(contactPerson.Email)) ? contactPerson.Email : (object)DBNull.Value;
          cmd.AddParameter("@anteckning", DbType.String).Value = (!string.IsNullOrEmpty(contactPerson.Notes)) ? contactPerson.Notes : (object)DBNull.Value;

          if (contactPerson.Id != null)
          {
            cmd.CommandText = @"
UPDATE
    KoppKontaktperson
SET
    Namn = @namn,
    Telefon = @telefon,
    Mobil = @mobil,
    Fax = @fax,
    EPost = @ePost,
    Anteckning = @anteckning
WHERE
    Id = @id";
            cmd.AddParameter("@id", DbType.Int32).Value = contactPerson.Id;
            rowsAffected = cmd.ExecuteNonQuery();
          }

          // The insert runs either for a new contact (no Id) or when the update matched no row.
          if (rowsAffected == 0 || !contactPerson.Id.HasValue)
          {
            /* add new */
            /*addContactPerson */
            cmd.CommandText = @"
INSERT INTO
    KoppKontaktperson (RegistrկrałId, RegDatum, AnvSignatur, Namn, Telefon, Mobil, Fax, EPost, Anteckning)
VALUES
    (0, GETDATE(), 'PLUGIN', @namn, @telefon, @mobil, @fax, @ePost, @anteckning);
SELECT SCOPE_IDENTITY()";
            object newId = cmd.ExecuteScalar();
            if (newId != null && newId != DBNull.Value)
            {
              /*getLastContactPersonId*/
              // The new Id is the identity value generated by this insert.
              contactPerson.Id = Convert.ToInt32(newId);
            }
          }
        }
      }

      // Each step uses its own connection and no transaction spans them, so a failure after the
      // row is saved leaves the tag links as far as the deletes and inserts got.
      using (IDbConnection dbConnection = appDbFactory.CreateConnection())
      {
        using (IDbCommand cmd = dbConnection.CreateCommand())
        {
          /* deleteContactPersonEntryInCrmContactPersonTags */
          cmd.CommandText = "DELETE FROM RalleniaContactPersonTags WHERE RalleniaKoppContactPersonId = @contactId";
          // All link rows for the contact are removed, so the Tags list fully replaces what was
          // stored before.
          cmd.AddParameter("@contactId", DbType.Int32).Value = contactPerson.Id;
          cmd.ExecuteNonQuery();
        }
      }

      // One insert and one new connection per tag; the same tag listed twice leads to two insert
      // attempts for the same pair.
      foreach (TagData tag in contactPerson.Tags)
      {
        AddTag(appDbFactory, contactPerson, tag);
      }

      return contactPerson.Id ?? 0;
    }

    /// <summary>
    /// Inserts a single link row using the contact's current Id, without checking whether that link
    /// already exists.
    /// </summary>
    public static void AddTag(IUdDbConnectionFactory appDbFactory, ContactPersonData contactPerson, TagData tag)
    {
      using (IDbConnection dbConnection = appDbFactory.CreateConnection())
      {
        using (IDbCommand cmd = dbConnection.CreateCommand())
        {
          /* addContactPersonEntryInCrmContactPersonTags */
          cmd.CommandText = "INSERT INTO RalleniaContactPersonTags (RalleniaKoppContactPersonId, RalleniaTagsId) VALUES (@boidId, @tagId)";
          cmd.AddParameter("@boidId", DbType.Int32).Value = contactPerson.Id;
          cmd.AddParameter("@tagId", DbType.Int32).Value = tag.Id;
          cmd.ExecuteNonQuery();
        }
      }
    }

    /// <summary>
    /// Only the contact row is deleted here. Its rows in RalleniaContactPersonTags are not touched by
    /// this method.
    /// </summary>
    public static void RemoveContactPerson(IUdDbConnectionFactory appDbFactory, int id)
    {
      using (IDbConnection dbConnection = appDbFactory.CreateConnection())
      {
        using (IDbCommand cmd = dbConnection.CreateCommand())
        {
          /* deleteContactPersonById */
          cmd.CommandText = "DELETE FROM KoppKontaktperson WHERE Id = @id";
          cmd.AddParameter("@id", DbType.Int32).Value = id;
          // The affected row count is not checked, so an id with no matching row is a silent
          // no-op.
          cmd.ExecuteNonQuery();
        }
      }
    }
  }
}
