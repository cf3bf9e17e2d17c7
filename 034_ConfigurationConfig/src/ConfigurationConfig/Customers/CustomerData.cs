/*
 * Holds one customer record with its tags, sites, contact persons and common user settings, and
 * loads and stores it through ADO.NET commands. Each public static entry point opens a connection
 * and a transaction from an IUdDbConnectionFactory, then hands that transaction to private helpers
 * so every command of one call runs on the same connection. Loading reads the customer row first,
 * then gathers linked ids before loading each linked object. Storing inserts or updates the row,
 * reconciles the common user settings against the stored ones, and rewrites the tag and contact
 * person links. Other methods answer lookups by site id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using System.Linq;
using UdPluginApi.Utilities.CommonUsers;
using ConfigurationConfig.Api;

namespace ConfigurationConfig.Customers
{
    /// <summary>
    /// Instances serve as loaded snapshots and as input to StoreCustomerData; apart from HasDevices
    /// and GetMaxUsedCommonUserIndex, the database access is static and works on a passed instance.
    /// </summary>
    public class CustomerData
    {
        #region Fields

        private int? _id;
        private string _number;
        private string _fullName;
        private string _address;
        private string _zipCode;
        private string _city;
        private string _country;
        private string _phone;
        private string _fax;
        private string _email;
        private string _notes;
        /// <summary>
        /// The three lists start empty so the loaders can call Add without null checks;
        /// LoadCustomerData replaces Tags but appends to ContactPersons and Sites.
        /// </summary>
        private IList<TagData> _tags = new List<TagData>();
        private IList<SiteData> _sites = new List<SiteData>();
        private IList<ContactPersonData> _contactPersons = new List<ContactPersonData>();
        /// <summary>
        /// Starts null and is only filled by FillCustomerData; StoreCustomerData reads CommonUsers
        /// on every path, so it must be set before a store.
        /// </summary>
        private CommonUsersSettings _commonUsers;

        #endregion Fields

        #region Constructors

        public CustomerData()
        {
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// A null Id means the record has no row yet: StoreCustomerData then inserts and writes the
        /// new identity value back here, and HasDevices and GetMaxUsedCommonUserIndex return false
        /// and 0 without a query.
        /// </summary>
        public int? Id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        public string Number
        {
            get { return this._number; }
            set { this._number = value; }
        }

        public string FullName
        {
            get { return this._fullName; }
            set { this._fullName = value; }
        }

        public string Address
        {
            get { return this._address; }
            set { this._address = value; }
        }

        public string ZipCode
        {
            get { return this._zipCode; }
            set { this._zipCode = value; }
        }

        public string City
        {
            get { return this._city; }
            set { this._city = value; }
        }

        public string Country
        {
            get { return this._country; }
            set { this._country = value; }
        }

        public string Phone
        {
            get { return this._phone; }
            set { this._phone = value; }
        }

        public string Fax
        {
            get { return this._fax; }
            set { this._fax = value; }
        }

        public string Email
        {
            get { return this._email; }
            set { this._email = value; }
        }

        public string Notes
        {
            get { return this._notes; }
            set { this._notes = value; }
        }

        public CommonUsersSettings CommonUsers
        {
            get { return this._commonUsers; }
            set { this._commonUsers = value; }
        }

        /// <summary>
        /// StoreCustomerData rewrites the customer's tag links from this list, so only entries with
        /// an Id that TagData.LoadTag still finds are kept.
        /// </summary>
        public IList<TagData> Tags
        {
            get { return this._tags; }
            set { this._tags = value; }
        }

        public IList<SiteData> Sites
        {
            get { return this._sites; }
            set { this._sites = value; }
        }

        public IList<ContactPersonData> ContactPersons
        {
            get { return this._contactPersons; }
            set { this._contactPersons = value; }
        }

        #endregion Public Properties

        #region Public Mothods

        /// <summary>
        /// Wraps ReadAllCustomers in its own connection and transaction and returns the pairs in
        /// the order the query sorts them; nothing is written.
        /// </summary>
        [Obsolete("Try to use ReadAllCustomers")]
        public static List<NameIdPair> GetAllCustomers( IUdDbConnectionFactory appDbFactory )
        {
            using ( IDbConnection connection = appDbFactory.CreateConnection() )
            using ( IDbTransaction transaction = connection.BeginTransaction() )
            {
                List<NameIdPair> customers = new List<NameIdPair>();

                ReadAllCustomers( transaction, customers );

                return customers;
            }
        }

        /// <summary>
        /// Adds one NameIdPair per customer row to the caller's collection without clearing it
        /// first, so calling twice with the same collection yields duplicates.
        /// </summary>
        public static void ReadAllCustomers( IDbTransaction transaction, ICollection<NameIdPair> customers )
        {
            using ( IDbCommand command = transaction.Connection.CreateCommand() )
            {
                command.Transaction = transaction;

                command.CommandText = "SELECT Kunde_ID,Fornavn FROM Kunder ORDER BY Fornavn";

                using ( IDataReader reader = command.ExecuteReader() )
                {
                    while ( reader.Read() )
                    {
                        // Column 1 is the name and column 0 the id; a NULL name becomes an empty
                        // string, while the id is read without a null check.
                        NameIdPair customer = new NameIdPair( reader.IsDBNull( 1 ) ? string.Empty : reader.GetString( 1 ), reader.GetInt32( 0 ) );
                        customers.Add( customer );
                    }
                }
            }
        }

        /// <summary>
        /// The result of LoadCustomerData is not checked, so an id with no row still returns an
        /// object holding just that Id and empty lists; noTags skips tag loading for the customer
        /// and its sites, noSites skips sites.
        /// </summary>
        public static CustomerData GetCustomerData( IUdDbConnectionFactory appDbFactory, int id, bool noTags, bool noSites )
        {
            using ( IDbConnection connection = appDbFactory.CreateConnection() )
            using ( IDbTransaction transaction = connection.BeginTransaction() )
            {
                CustomerData customerData = new CustomerData();
                customerData.Id = id;
                LoadCustomerData( transaction, id, noTags, noSites, customerData );
                transaction.Commit();
                return customerData;
            }
        }

        /// <summary>
        /// Loads only the customer row and its common user settings, without tags, sites or contact
        /// persons, and returns null when no row has that id.
        /// </summary>
        public static CustomerData GetCustomerData( IUdDbConnectionFactory appDbFactory, int id )
        {
            using ( IDbConnection connection = appDbFactory.CreateConnection() )
            using ( IDbTransaction transaction = connection.BeginTransaction() )
            {
                CustomerData customerData = new CustomerData();
                bool result = LoadCustomerData( transaction, customerData, id );
                transaction.Commit();
                return result ? customerData : null;
            }
        }

        /// <summary>
        /// Returns true when the SelectEnrollReaderId query yields at least one row for this
        /// customer; a record without an Id counts as having none.
        /// </summary>
        public bool HasDevices(IUdDbConnectionFactory appDbFactory)
        {
            if (!Id.HasValue)
            {
                return false;
            }

            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbTransaction transaction = connection.BeginTransaction())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                return CheckDevicesExists(command, Id);
            }
        }

        /// <summary>
        /// Returns 0 both when the record has no Id and when the query yields NULL or no value, so
        /// 0 means no common user index in use.
        /// </summary>
        public int GetMaxUsedCommonUserIndex(IUdDbConnectionFactory appDbFactory)
        {
            if (!Id.HasValue)
            {
                return 0;
            }

            using (IDbConnection connection = appDbFactory.CreateConnection())
            using (IDbTransaction transaction = connection.BeginTransaction())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                return EvaluateMaxUsedCommonUserIndex(command, Id);
            }
        }

        /// <summary>
        /// Shared by HasDevices and StoreCustomerData; the command may be reused, so the query text
        /// and parameters are replaced here.
        /// </summary>
        private static bool CheckDevicesExists(IDbCommand command, int? id)
        {
            command.CommandText = SqlStrings.SelectEnrollReaderId;
            // Clearing first keeps parameters left from an earlier use of the same command, such
            // as @CustomerId, from being sent twice.
            command.Parameters.Clear();

            command.AddParameter("@customerId", DbType.Int32).Value = id;

            using (IDataReader reader = command.ExecuteReader())
            {
                // Only the presence of a first row matters; its values are never read.
                return reader.Read();
            }
        }

        /// <summary>
        /// The id is passed as a nullable int, so a null Id would be sent as a null parameter value
        /// rather than skipped here.
        /// </summary>
        private static int EvaluateMaxUsedCommonUserIndex(IDbCommand command, int? id)
        {
            command.CommandText = SqlStrings.SelectMaxCommonUserIndexRecordCount;
            command.Parameters.Clear();

            command.AddParameter("@customerId", DbType.Int32).Value = id;

            object userIndex = command.ExecuteScalar();
            // A missing result and a database NULL both map to 0; any other value goes through
            // Convert.ToInt32, so a count of 7 returns 7.
            if (userIndex == null || userIndex == DBNull.Value)
            {
                return 0;
            }

            return Convert.ToInt32(userIndex);
        }

        /// <summary>
        /// Full load: the customer row, then optionally tags, then contact persons always, then
        /// optionally sites; returns false only when the customer row is missing, leaving the lists
        /// untouched.
        /// </summary>
        private static bool LoadCustomerData( IDbTransaction transaction, int id, bool noTags, bool noSites, CustomerData customerData )
        {
            IDbConnection connection = transaction.Connection;
            customerData.Id = id;
            // Stops before any linked data is read, so a missing customer costs a single query.
            if ( !LoadCustomerData( transaction, customerData, id ) )
            {
                return false;
            }

            // When noTags is true the Tags list stays as it was, which is empty on a fresh
            // instance.
            if ( !noTags )
            {
                List<TagData> tags = new List<TagData>();
                LoadCustomerTagData( transaction, customerData.Id.Value, tags );
                customerData.Tags = tags;
            }

            // Ids are gathered and the reader closed before any contact person is loaded, so no
            // reader is still open when ContactPersonData.LoadContactDetails runs its own commands
            // on the same connection.
            List<int> contactPersonIds = new List<int>();
            using ( IDbCommand command = connection.CreateCommand() )
            {
                command.Transaction = transaction;
                command.CommandText = SqlStrings.SelectCustomerContactPerson;
                command.AddParameter( "@kunde_id", DbType.Int32 ).Value = id;
                using ( IDataReader reader = command.ExecuteReader() )
                {
                    while ( reader.Read() )
                    {
                        contactPersonIds.Add( reader.GetInt32( 0 ) );
                    }
                }
            }

            // Contact persons whose details fail to load are skipped silently, so the list can be
            // shorter than the link count.
            foreach ( int contactPersonId in contactPersonIds )
            {
                ContactPersonData contactPersonData = new ContactPersonData();
                if ( ContactPersonData.LoadContactDetails( transaction, contactPersonId, contactPersonData ) )
                {
                    customerData.ContactPersons.Add( contactPersonData );
                }
            }

            // Sites follow the same two-phase pattern as contact persons: collect ids, close the
            // reader, then load each one.
            if ( !noSites )
            {
                List<int> siteIds = new List<int>();

                using ( IDbCommand command = connection.CreateCommand() )
                {
                    command.Transaction = transaction;
                    command.CommandText = SqlStrings.SelectSitesInCustomer;
                    command.AddParameter( "@kunde_id", DbType.Int32 ).Value = id;

                    using ( IDataReader reader = command.ExecuteReader() )
                    {
                        while ( reader.Read() )
                        {
                            siteIds.Add( reader.GetInt32( 0 ) );
                        }
                    }
                }

                foreach ( int siteId in siteIds )
                {
                    SiteData siteData = new SiteData();
                    // noTags is passed on, so a caller skipping customer tags also skips site
                    // tags; sites that fail to load are left out.
                    if ( SiteData.LoadSite( transaction, siteId, noTags, siteData ) )
                    {
                        customerData.Sites.Add( siteData );
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Fills the instance only when a row is found; on a miss the instance is left unchanged
        /// and false is returned.
        /// </summary>
        private static bool LoadCustomerData( IDbTransaction transaction, CustomerData customerData, int id )
        {
            using ( IDbCommand command = transaction.Connection.CreateCommand() )
            {
                command.Transaction = transaction;
                command.CommandText = SqlStrings.SelectCustomer;

                command.AddParameter( "@id", DbType.Int32 ).Value = id;

                using ( IDataReader reader = command.ExecuteReader() )
                {
                    if ( reader.Read() )
                    {
                        customerData.Id = id;
                        FillCustomerData( reader, customerData );
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Column order must match SelectCustomer: ten text columns, then the four common user
        /// values.
        /// </summary>
        private static void FillCustomerData( IDataReader reader, CustomerData customerData )
        {
            // Each NULL text column becomes an empty string; StoreCustomerData turns empty strings
            // back into NULL, so a NULL fax reads as "" and is saved as NULL again.
            customerData.Number = reader.IsDBNull( 0 ) ? string.Empty : reader.GetString( 0 );
            customerData.FullName = reader.IsDBNull( 1 ) ? string.Empty : reader.GetString( 1 );
            customerData.Address = reader.IsDBNull( 2 ) ? string.Empty : reader.GetString( 2 );
            customerData.ZipCode = reader.IsDBNull( 3 ) ? string.Empty : reader.GetString( 3 );
            customerData.City = reader.IsDBNull( 4 ) ? string.Empty : reader.GetString( 4 );
            customerData.Country = reader.IsDBNull( 5 ) ? string.Empty : reader.GetString( 5 );
            customerData.Phone = reader.IsDBNull( 6 ) ? string.Empty : reader.GetString( 6 );
            customerData.Fax = reader.IsDBNull( 7 ) ? string.Empty : reader.GetString( 7 );
            customerData.Email = reader.IsDBNull( 8 ) ? string.Empty : reader.GetString( 8 );
            customerData.Notes = reader.IsDBNull( 9 ) ? string.Empty : reader.GetString( 9 );

            // Arguments follow the constructor order used in StoreCustomerData: duress code, pin
            // length, minimum and maximum user number; only the maximum may be NULL, and a NULL in
            // columns 10 to 12 makes GetInt32 throw.
            customerData.CommonUsers = new CommonUsersSettings(
                (UdCommonUsers.Duress)reader.GetInt32( 10 ),
                reader.GetInt32( 11 ),
                reader.GetInt32( 12 ),
                reader.IsDBNull( 13 ) ? (int?) null : reader.GetInt32( 13 ) );
        }

        /// <summary>
        /// Appends to the caller's collection; the tag name in column 1 is read without a NULL
        /// check.
        /// </summary>
        private static void LoadCustomerTagData( IDbTransaction transaction, int id, ICollection<TagData> allCustomerTags )
        {
            using ( IDbCommand command = transaction.Connection.CreateCommand() )
            {
                command.Transaction = transaction;
                command.CommandText = SqlStrings.SelectGetTagsInCustomer;
                command.AddParameter( "@kunde_id", DbType.Int32 ).Value = id;

                using ( IDataReader reader = command.ExecuteReader() )
                {
                    while ( reader.Read() )
                    {
                        TagData tag = new TagData( reader.GetInt32( 0 ), reader.GetString( 1 ) );
                        allCustomerTags.Add( tag );
                    }
                }
            }
        }

        /// <summary>
        /// Runs the whole store in one transaction and commits it only if every step succeeds, so
        /// an exception leaves none of the changes applied; returns the customer id, which is the
        /// new identity for an insert.
        /// </summary>
        public static int StoreCustomerData( IUdDbConnectionFactory appDbFactory, IUdFailureLog failureLog, CustomerData customer )
        {
            using ( IDbConnection connection = appDbFactory.CreateConnection() )
            using ( IDbTransaction transaction = connection.BeginTransaction() )
            {
                int result = StoreCustomerData( failureLog, transaction, customer );
                transaction.Commit();
                return result;
            }
        }

        /// <summary>
        /// Order matters: the row is written first so customer.Id is known, then the common user
        /// settings are checked against the stored row, and only then are tag and contact person
        /// links rewritten using that Id.
        /// </summary>
        private static int StoreCustomerData( IUdFailureLog failureLog, IDbTransaction transaction, CustomerData customer )
        {
            IDbConnection connection = transaction.Connection;
            bool isNewCustomer = false;

            using ( IDbCommand command = connection.CreateCommand() )
            {
                command.Transaction = transaction;

                // Null or empty strings are sent as DBNull, so empty fields are stored as NULL
                // rather than as empty text.
                command.AddParameter( "@nummer", DbType.String ).Value = string.IsNullOrEmpty( customer.Number ) ? ( object ) DBNull.Value : customer.Number;
                command.AddParameter( "@fornavn", DbType.String ).Value = string.IsNullOrEmpty( customer.FullName ) ? ( object ) DBNull.Value : customer.FullName;
                command.AddParameter( "@adresse", DbType.String ).Value = string.IsNullOrEmpty( customer.Address ) ? ( object ) DBNull.Value : customer.Address;
                command.AddParameter( "@postnr", DbType.String ).Value = string.IsNullOrEmpty( customer.ZipCode ) ? ( object ) DBNull.Value : customer.ZipCode;
                command.AddParameter( "@postdistrikt", DbType.String ).Value = string.IsNullOrEmpty( customer.City ) ? ( object ) DBNull.Value : customer.City;
                command.AddParameter( "@land", DbType.String ).Value = string.IsNullOrEmpty( customer.Country ) ? ( object ) DBNull.Value : customer.Country;
                command.AddParameter( "@telefon", DbType.String ).Value = string.IsNullOrEmpty( customer.Phone ) ? ( object ) DBNull.Value : customer.Phone;
                command.AddParameter( "@telefax", DbType.String ).Value = string.IsNullOrEmpty( customer.Fax ) ? ( object ) DBNull.Value : customer.Fax;
                command.AddParameter( "@e_mail", DbType.String ).Value = string.IsNullOrEmpty( customer.Email ) ? ( object ) DBNull.Value : customer.Email;
                command.AddParameter( "@kommentar", DbType.String ).Value = string.IsNullOrEmpty( customer.Notes ) ? ( object ) DBNull.Value : customer.Notes;

                int rowsAffected = 0;

                // An existing Id tries an update first; the same command, with its text
                // parameters, is then reused for the insert.
                if ( customer.Id.HasValue )
                {
                    command.AddParameter( "@id", DbType.Int32 ).Value = customer.Id.HasValue ? ( object ) customer.Id.Value : DBNull.Value;
                    command.CommandText = SqlStrings.UpdateCustomer;
                    rowsAffected = command.ExecuteNonQuery();
                }

                // Falls through to an insert both for a record without an Id and for an Id that
                // matched no row; for example, Id 42 with no row 42 gets inserted and its Id
                // replaced by the new identity value.
                if ( rowsAffected == 0 || !customer.Id.HasValue )
                {
                    command.CommandText = SqlStrings.InsertCustomer;

                    if ( command.ExecuteNonQuery() == 1 )
                    {
                        command.CommandText = SqlStrings.SelectLastIndentityColumn;

                        // Reads the identity produced by the insert on the same connection and
                        // transaction and writes it back into the passed object.
                        customer.Id = Convert.ToInt32( command.ExecuteScalar() );
                        isNewCustomer = true;
                    }
                }
            }

            // When set, a new common user settings row is inserted after the reconciliation below,
            // from the record's own settings.
            bool shouldDisable = false;

            if ( isNewCustomer )
            {
                // A new customer gets a settings row only when its duress value differs from the
                // enum default.
                shouldDisable = customer.CommonUsers.Duress != default( UdCommonUsers.Duress );
            }
            else
            {
                // Holds the settings currently in the database, or a default CommonUsersSettings
                // when the customer has no settings row.
                CommonUsersSettings storedCommonUsers;

                using ( IDbCommand command = connection.CreateCommand() )
                {
                    command.Transaction = transaction;
                    command.CommandText = SqlStrings.ReadStoredCommonUserSettingsCommandText;
                    command.AddParameter( "@CustomerId", DbType.Int32 ).Value = customer.Id;

                    using ( IDataReader dataReader = command.ExecuteReader() )
                    {
                        // Read ordinal once to save time ..
                        int orDuress = dataReader.GetOrdinal( "ExtraDuressCode" );
                        // Ordinals are looked up by column name before Read, so the reads below do
                        // not depend on the query's column order.
                        int orPinLength = dataReader.GetOrdinal( "PinLength" );
                        int orMin = dataReader.GetOrdinal( "MinimumUserNumber" );
                        int orMax = dataReader.GetOrdinal( "MaximumUserNumber" );

                        if ( dataReader.Read() )
                        {
                            int duress0 = dataReader.GetInt32( orDuress );
                            int pinLength0 = dataReader.GetInt32( orPinLength );
                            int min0 = dataReader.GetInt32( orMin );
                            int? max0 = dataReader.IsDBNull( orMax )
                                            ? null
                                            : ( int? ) dataReader.GetInt32( orMax );
                            storedCommonUsers = new CommonUsersSettings( ( UdCommonUsers.Duress )duress0,
                                               pinLength0,
                                               min0,
                                               max0 );
                        }
                        else
                        {
                            // No stored row is treated the same as the default settings object,
                            // which decides the Enabled branch taken below.
                            storedCommonUsers = new CommonUsersSettings();
                        }
                    }

                    // Four cases: enabled on both sides compares values; newly enabled requires no
                    // devices and inserts a row; newly disabled requires no devices and runs the
                    // disable command; disabled on both sides does nothing.
                    if ( customer.CommonUsers.Enabled )
                    {
                        if ( storedCommonUsers.Enabled )
                        {
                            bool duressEqual = customer.CommonUsers.Duress == storedCommonUsers.Duress;
                            bool pinLengthEqual = customer.CommonUsers.PinLength == storedCommonUsers.PinLength;
                            bool minEqual = customer.CommonUsers.MinimumUserNumber == storedCommonUsers.MinimumUserNumber;
                            bool maxEqual = customer.CommonUsers.MaximumUserNumber == storedCommonUsers.MaximumUserNumber;
                            // Nothing is written when all four values match, so saving unchanged
                            // settings costs one extra query.
                            if ( !duressEqual || !pinLengthEqual || !minEqual || !maxEqual )
                            {
                                // The command still holds @CustomerId from the read;
                                // EvaluateMaxUsedCommonUserIndex clears parameters before reusing
                                // it.
                                int maxUsedUserIndex = EvaluateMaxUsedCommonUserIndex( command, customer.Id );
                                // Duress, pin length or minimum may change only while no index is
                                // used; the maximum may change as long as it stays at or above the
                                // highest used index, for example used 60 with new maximum 80
                                // passes but new maximum 50 throws; a null new maximum never
                                // throws on the second test because comparison with a null int? is
                                // false.
                                if ( ( ( !duressEqual || !pinLengthEqual || !minEqual ) && maxUsedUserIndex > 0 )
                                     || ( !maxEqual
                                          && maxUsedUserIndex > customer.CommonUsers.MaximumUserNumber ) )
                                {
                                    throw new InvalidOperationException( "All devices in the customer must be deleted before the common user may be updated." );
                                }

                                // Parameters are cleared because EvaluateMaxUsedCommonUserIndex
                                // left @customerId on the command.
                                command.Parameters.Clear();
                                command.CommandText = SqlStrings.UpdateStoredCommonUserSettingsCommandText;
                                command.AddParameter( "@ExtraDuressCode", DbType.Int32 ).Value = ( int ) customer.CommonUsers.Duress;
                                command.AddParameter( "@PinLength", DbType.Int32 ).Value = customer.CommonUsers.PinLength;
                                command.AddParameter( "@MinimumUserNumber", DbType.Int32 ).Value = customer.CommonUsers.MinimumUserNumber;
                                command.AddParameter( "@MaximumUserNumber", DbType.Int32 ).Value = customer.CommonUsers.MaximumUserNumber ?? (object)DBNull.Value;
                                command.AddParameter( "@CustomerId", DbType.Int32 ).Value = customer.Id;
                                command.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            // Enabling is refused while any device exists for the customer; the
                            // exception rolls back the customer row update done above.
                            if ( CheckDevicesExists( command, customer.Id ) )
                            {
                                throw new InvalidOperationException( "All devices in the customer must be deleted before the common user may be enabled." );
                            }

                            // The actual insert is deferred to the shouldDisable block, shared
                            // with the new customer case.
                            shouldDisable = true;
                        }
                    }
                    else
                    {
                        // Settings must be disabled for the customer.
                        if ( storedCommonUsers.Enabled )
                        {
                            // Disabling is refused under the same device rule, checked before
                            // anything is changed.
                            if ( CheckDevicesExists( command, customer.Id ) )
                            {
                                throw new InvalidOperationException( "All devices in the customer must be deleted before the common user may be disabled." );
                            }

                            // Clears the @customerId added by CheckDevicesExists before adding
                            // @CustomerId for the disable command.
                            command.Parameters.Clear();
                            command.CommandText = SqlStrings.DisableStoredCommonUserSettingsCommandText;
                            command.AddParameter( "@CustomerId", DbType.Int32 ).Value = customer.Id;
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }

            // Despite the flag's name, this inserts a settings row holding all four current values
            // for the customer.
            if ( shouldDisable )
            {
                using ( IDbCommand command = connection.CreateCommand() )
                {
                    command.Transaction = transaction;
                    command.CommandText = SqlStrings.InsertDisableCommonUserSettingsCommandText;
                    command.AddParameter( "@CustomerId", DbType.Int32 ).Value = customer.Id;
                    command.AddParameter( "@ExtraDuressCode", DbType.Int32 ).Value = ( int ) customer.CommonUsers.Duress;
                    command.AddParameter( "@PinLength", DbType.Int32 ).Value = customer.CommonUsers.PinLength;
                    command.AddParameter( "@MinimumUserNumber", DbType.Int32 ).Value = customer.CommonUsers.MinimumUserNumber;
                    command.AddParameter( "@MaximumUserNumber", DbType.Int32 ).Value = customer.CommonUsers.MaximumUserNumber ?? ( object )DBNull.Value;
                    command.ExecuteNonQuery();
                }
            }

            // Tag links are rebuilt from scratch: every existing link is deleted, then each valid
            // tag in the list is linked again, so removing a tag from Tags removes its link.
            using ( IDbCommand command = connection.CreateCommand() )
            {
                command.Transaction = transaction;
                command.CommandText = SqlStrings.DeleteCustomerTags;
                command.AddParameter( "@kunde_id", DbType.Int32 ).Value = customer.Id;
                command.ExecuteNonQuery();
            }

            // Null tags and tags without an Id are skipped; duplicates in the list would be linked
            // twice.
            foreach ( TagData tag in customer.Tags )
            {
                if ( tag == null || !tag.Id.HasValue )
                {
                    continue;
                }

                // A database error on one tag is swallowed so the remaining tags and contact
                // persons are still stored; other exception types abort the whole store.
                try
                {
                    if ( TagData.LoadTag( transaction, tag.Id.Value ) != null )
                    {
                        AddTagToCustomer( transaction, customer.Id.Value, tag.Id.Value );
                    }
                }
                catch ( System.Data.Common.DbException dbException )
                {
                    // Failures are written only when logging is switched on; otherwise the tag is
                    // dropped without a trace.
                    if ( failureLog.LogOn )
                    {
                        failureLog.Write( string.Format( "Error while adding tag to customer. Customer ID: {0}, Tag ID: {1}, Database exception: {2}", customer.Id, tag.Id, dbException ) );
                    }
                }
            }

            // Contact person links are rebuilt the same way as tags: delete all, then relink each
            // valid entry.
            using ( IDbCommand command = connection.CreateCommand() )
            {
                command.Transaction = transaction;
                command.CommandText = SqlStrings.DeleteContactPersonToCustomerLink;
                command.AddParameter( "@kunde_id", DbType.Int32 ).Value = customer.Id;
                command.ExecuteNonQuery();
            }

            // Null entries and entries without an Id are skipped; unlike tags, a database error
            // here aborts the store.
            foreach ( ContactPersonData contactPerson in customer.ContactPersons )
            {
                if ( contactPerson == null || !contactPerson.Id.HasValue )
                {
                    continue;
                }

                // A throwaway ContactPersonData is loaded only to confirm the person exists; the
                // caller's object is not updated.
                if ( ContactPersonData.LoadContactDetails( transaction, contactPerson.Id.Value, new ContactPersonData() ) )
                {
                    AddContactPersonToCustomer( transaction, customer.Id.Value, contactPerson.Id.Value );
                }
            }

            // Has a value in every case where the update or the insert succeeded; the tag and
            // contact person loops above use Id.Value the same way.
            return customer.Id.Value;
        }

        /// <summary>
        /// Returns false and deletes nothing while the customer still has enroll readers; the
        /// uncommitted transaction is then rolled back when disposed.
        /// </summary>
        public static bool RemoveCustomer( IUdDbConnectionFactory appDbFactory, int customerId )
        {
            using ( IDbConnection connection = appDbFactory.CreateConnection() )
            using ( IDbTransaction transaction = connection.BeginTransaction() )
            using ( IDbCommand command = connection.CreateCommand() )
            {
                command.Transaction = transaction;

                command.CommandText = SqlStrings.SelectCustomerEnrollReaderCount;

                command.AddParameter( "@kunde_id", DbType.Int32 ).Value = customerId;

                // ExecuteScalar returns the reader count; a value of 0 lets the delete go ahead.
                if ( Convert.ToInt32( command.ExecuteScalar() ) > 0 )
                {
                    return false;
                }

                // The @kunde_id parameter added for the count query is reused by the delete.
                command.CommandText = SqlStrings.DeleteCustomer;
                command.ExecuteNonQuery();
                transaction.Commit();
                return true;
            }
        }

        /// <summary>
        /// Inserts one customer to contact person link; StoreCustomerData deletes all links first,
        /// so no duplicate check is done here.
        /// </summary>
        private static void AddContactPersonToCustomer( IDbTransaction transaction, int customerId, int contactPersonId )
        {
            using ( IDbCommand command = transaction.Connection.CreateCommand() )
            {
                command.Transaction = transaction;
                command.CommandText = SqlStrings.InsertContactPersonToCustomerLink;

                command.AddParameter( "@kunde_id", DbType.Int32 ).Value = customerId;
                command.AddParameter( "@person_id", DbType.Int32 ).Value = contactPersonId;

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts one customer to tag link inside the caller's transaction; callers check the tag
        /// exists first.
        /// </summary>
        private static void AddTagToCustomer( IDbTransaction transaction, int customerId, int tagId )
        {
            using ( IDbCommand command = transaction.Connection.CreateCommand() )
            {
                command.Transaction = transaction;
                command.CommandText = SqlStrings.InsertTagToCustomerLink;

                command.AddParameter( "@kunde_id", DbType.Int32 ).Value = customerId;
                command.AddParameter( "@tag_id", DbType.Int32 ).Value = tagId;

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Links a site to a customer in its own transaction; returns without doing anything when
        /// either object is null or has no Id.
        /// </summary>
        public static void AddSite( IUdDbConnectionFactory appDbFactory, CustomerData customer, SiteData siteData )
        {
            if ( customer == null || !customer.Id.HasValue || siteData == null || !siteData.Id.HasValue )
            {
                return;
            }

            using ( IDbConnection connection = appDbFactory.CreateConnection() )
            using ( IDbTransaction transaction = connection.BeginTransaction() )
            {
                AssignSiteToCustomer( transaction, customer.Id.Value, siteData.Id.Value );
                transaction.Commit();
            }
        }

        /// <summary>
        /// Only inserts the link row; any earlier link of the same site is not removed here.
        /// </summary>
        private static void AssignSiteToCustomer( IDbTransaction transaction, int cuistomerId, int siteId )
        {
            using ( IDbCommand command = transaction.Connection.CreateCommand() )
            {
                command.Transaction = transaction;
                command.CommandText = SqlStrings.InsertSiteToCustomerLink;

                command.AddParameter( "@kunde_id", DbType.Int32 ).Value = cuistomerId;
                command.AddParameter( "@enhetskode", DbType.Int32 ).Value = siteId;

                command.ExecuteNonQuery();
            }
        }
        
        /// <summary>
        /// Finds the customer a site belongs to and loads it fully; returns null both when the site
        /// has no customer and when that customer row is missing.
        /// </summary>
        public static CustomerData ReadSiteCustomerAssigment( IUdDbConnectionFactory appDbFactory, int siteId, bool noTags, bool noSites )
        {
            using ( IDbConnection connection = appDbFactory.CreateConnection() )
            using ( IDbTransaction transaction = connection.BeginTransaction() )
            {
                // A null id means the site lookup returned no row.
                int? customerId = SelectCustomerIdBySite( transaction, siteId );
                CustomerData customerData = null;
                if ( customerId != null )
                {
                    customerData = new CustomerData();
                    // LoadCustomerData sets Id before it knows the row exists, so the half-filled
                    // instance is discarded on failure.
                    if ( !LoadCustomerData( transaction, customerId.Value, noTags, noSites, customerData ) )
                    {
                        customerData = null;
                    }
                }

                transaction.Commit();
                return customerData;
            }
        }

        /// <summary>
        /// Returns the customer id from the first row only; any further rows are ignored.
        /// </summary>
        private static int? SelectCustomerIdBySite( IDbTransaction transaction, int siteId )
        {
            using ( IDbCommand command = transaction.Connection.CreateCommand() )
            {
                command.Transaction = transaction;
                command.CommandText = SqlStrings.SelectSiteCustomerBySite;

                command.AddParameter( "@enhedskode", DbType.Int32 ).Value = siteId;

                using ( IDataReader queryReader = command.ExecuteReader() )
                {
                    if ( !queryReader.Read() )
                    {
                        return null;
                    }

                    return queryReader.GetInt32( 0 );
                }
            }
        }

        /// <summary>
        /// Builds a site id to customer id map from one query; a site id appearing twice in the
        /// result makes Dictionary.Add throw.
        /// </summary>
        private static IDictionary<int, int> ReadSiteCustomerAssigments( IDbCommand command )
        {
            var siteToCustomer = new Dictionary<int, int>();

            command.CommandText = SqlStrings.SelectSiteFromCustomerCompact;

            using ( IDataReader reader = command.ExecuteReader() )
            {
                while ( reader.Read() )
                {
                    siteToCustomer.Add( reader.GetInt32( 0 ), reader.GetInt32( 1 ) );
                }
            }

            return siteToCustomer;
        }

        /// <summary>
        /// Returns each customer id whose common users are enabled once, since the HashSet drops
        /// repeated ids.
        /// </summary>
        public static ICollection<int> GetCommonUsersCustomers( IUdDbConnectionFactory appDbFactory )
        {
            var commonUsersCustomers = new HashSet<int>();
            using ( IDbConnection connection = appDbFactory.CreateConnection() )
            using ( IDbTransaction transaction = connection.BeginTransaction() )
            using ( IDbCommand command = connection.CreateCommand() )
            {
                command.Transaction = transaction;
                command.CommandText = SqlStrings.SelectCustomerIdCommonUserEnabled;
                using ( IDataReader dataReader = command.ExecuteReader() )
                {
                    while ( dataReader.Read() )
                    {
                        commonUsersCustomers.Add(dataReader.GetInt32(0));
                    }
                }

                transaction.Commit();
            }

            return commonUsersCustomers;
        }

        /// <summary>
        /// Keeps only the passed sites that have a customer, in the input order; sites without a
        /// customer are left out.
        /// </summary>
        public static List<SiteParenCustomer> GetCustomerSites( IUdDbConnectionFactory appDbFactory, IEnumerable<NameIdPair> sites )
        {
            List<SiteParenCustomer> result = new List<SiteParenCustomer>();

            using ( IDbConnection connection = appDbFactory.CreateConnection() )
            {
                IDictionary<int, int> siteToCustomer;
                using ( IDbCommand command = connection.CreateCommand() )
                {
                    siteToCustomer = ReadSiteCustomerAssigments( command );
                }

                foreach ( NameIdPair site in sites )
                {
                    int customerId;
                    if ( siteToCustomer.TryGetValue( site.Id, out customerId ) )
                    {
                        SiteParenCustomer siteParentCustomer = new SiteParenCustomer();
                        siteParentCustomer.Name = site.Name;
                        siteParentCustomer.Id = site.Id;
                        siteParentCustomer.CustomerId = customerId;

                        result.Add( siteParentCustomer );
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns one pair per input site id in input order; the value is null for a site without
        /// a customer, and a CustomerData with only Id and FullName otherwise.
        /// </summary>
        public static IEnumerable<KeyValuePair<int, CustomerData>> ReadSiteCustomerNames( IUdDbConnectionFactory appDbFactory, IEnumerable<int> siteIds )
        {
            var customerNames = new List<KeyValuePair<int, CustomerData>>();

            using ( IDbConnection connection = appDbFactory.CreateConnection() )
            using ( IDbTransaction transaction = connection.BeginTransaction() )
            {
                IDictionary<int, int> siteCustomer;
                using ( IDbCommand command = connection.CreateCommand() )
                {
                    command.Transaction = transaction;
                    siteCustomer = ReadSiteCustomerAssigments( command );
                }

                var customers = new List<NameIdPair>();
                // Loads every customer's name and id in the same transaction, so names come from
                // one query instead of one per site.
                ReadAllCustomers( transaction, customers );

                // analyze siteIds and return a dictionary of site to name
                var nameByCustomerId = customers.ToDictionary( pair => pair.Id, pair => pair.Name );
                // ToDictionary above throws if the same customer id occurs twice in the list.
                foreach ( int siteId in siteIds )
                {
                    CustomerData customerData = null;
                    int customerId;
                    if ( siteCustomer.TryGetValue( siteId, out customerId ) )
                    {
                        string name;
                        // When the customer id is not in the list, TryGetValue leaves name null,
                        // so the result still carries the id with a null FullName.
                        nameByCustomerId.TryGetValue( customerId, out name );
                        customerData = new CustomerData { Id = customerId, FullName = name };
                    }

                    customerNames.Add( new KeyValuePair<int, CustomerData>( siteId, customerData ) );
                }
            }

            return customerNames;
        }

        #endregion Public Mothods

        /// <summary>
        /// Returns FullName as it is, which is null on a fresh instance and an empty string for a
        /// loaded customer whose name is NULL.
        /// </summary>
        public override string ToString()
        {
            return FullName;
        }
    }
}
