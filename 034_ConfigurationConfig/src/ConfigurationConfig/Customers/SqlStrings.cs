namespace ConfigurationConfig.Customers
{
    /// <summary>
    /// The statements of the customer data: customers in dbo.Customers, their sites, contact persons and
    /// tags in the cross tables, and their common-user settings in CUSTOMER_COMMON_USERS (the GUI client's common users
    /// read the same row).
    /// </summary>
    internal static class SqlStrings
    {
        internal const string SelectCustomer =
            "SELECT k.number, k.name, k.address, k.zipCode, k.city, k.country, k.phone, k.fax, k.email, k.notes, " +
            "COALESCE(c.ExtraDuressCode, 0), COALESCE(c.PinLength, 0), COALESCE(c.MINUSERNO, 0), c.MAXUSERNO " +
            "FROM dbo.Customers k LEFT JOIN CUSTOMER_COMMON_USERS c ON c.ID_CUSTOMER = k.id WHERE k.id = @id";

        internal const string InsertCustomer =
            "INSERT INTO dbo.Customers (number, name, address, zipCode, city, country, phone, fax, email, notes) " +
            "VALUES (@nummer, @fornavn, @adresse, @postnr, @postdistrikt, @land, @telefon, @telefax, @e_mail, @kommentar)";

        internal const string UpdateCustomer =
            "UPDATE dbo.Customers SET number = @nummer, name = @fornavn, address = @adresse, zipCode = @postnr, city = @postdistrikt, " +
            "country = @land, phone = @telefon, fax = @telefax, email = @e_mail, notes = @kommentar WHERE id = @id";

        internal const string SelectLastIndentityColumn = "SELECT SCOPE_IDENTITY()";

        internal const string DeleteCustomer = "DELETE FROM dbo.Customers WHERE id = @kunde_id";

        internal const string SelectCustomerEnrollReaderCount =
            "SELECT COUNT(*) FROM dbo.Panels p INNER JOIN dbo.CrossTableCustomersSites cs ON cs.siteId = p.siteId WHERE cs.customerId = @kunde_id";

        internal const string SelectEnrollReaderId =
            "SELECT p.id FROM dbo.Panels p INNER JOIN dbo.CrossTableCustomersSites cs ON cs.siteId = p.siteId WHERE cs.customerId = @customerId";

        internal const string SelectMaxCommonUserIndexRecordCount = "SELECT MAX(ID_INDEX) FROM COMMON_USERS_INDEX WHERE ID_CUSTOMER = @customerId";

        internal const string ReadStoredCommonUserSettingsCommandText =
            "SELECT ExtraDuressCode, PinLength, MINUSERNO AS MinimumUserNumber, MAXUSERNO AS MaximumUserNumber FROM CUSTOMER_COMMON_USERS WHERE ID_CUSTOMER = @CustomerId";

        internal const string UpdateStoredCommonUserSettingsCommandText =
            "UPDATE CUSTOMER_COMMON_USERS SET ExtraDuressCode = @ExtraDuressCode, PinLength = @PinLength, MINUSERNO = @MinimumUserNumber, " +
            "MAXUSERNO = @MaximumUserNumber WHERE ID_CUSTOMER = @CustomerId";

        /// <summary>
        /// Sets the duress mode to Disabled (1), which turns the common users of the customer off.
        /// </summary>
        internal const string DisableStoredCommonUserSettingsCommandText = "UPDATE CUSTOMER_COMMON_USERS SET ExtraDuressCode = 1 WHERE ID_CUSTOMER = @CustomerId";

        internal const string InsertDisableCommonUserSettingsCommandText =
            "INSERT INTO CUSTOMER_COMMON_USERS (ID_CUSTOMER, ExtraDuressCode, PinLength, MINUSERNO, MAXUSERNO) " +
            "VALUES (@CustomerId, @ExtraDuressCode, @PinLength, @MinimumUserNumber, @MaximumUserNumber)";

        internal const string SelectCustomerIdCommonUserEnabled = "SELECT ID_CUSTOMER FROM CUSTOMER_COMMON_USERS WHERE ExtraDuressCode <> 1";

        internal const string SelectGetTagsInCustomer =
            "SELECT t.id, t.tag FROM dbo.Tags t INNER JOIN dbo.CrossTableCustomersTags ct ON ct.tagId = t.id WHERE ct.customerId = @kunde_id";

        internal const string DeleteCustomerTags = "DELETE FROM dbo.CrossTableCustomersTags WHERE customerId = @kunde_id";

        internal const string InsertTagToCustomerLink = "INSERT INTO dbo.CrossTableCustomersTags (customerId, tagId) VALUES (@kunde_id, @tag_id)";

        internal const string SelectCustomerContactPerson = "SELECT contactPersonId FROM dbo.CrossTableCustomersContactPersons WHERE customerId = @kunde_id";

        internal const string DeleteContactPersonToCustomerLink = "DELETE FROM dbo.CrossTableCustomersContactPersons WHERE customerId = @kunde_id";

        internal const string InsertContactPersonToCustomerLink =
            "INSERT INTO dbo.CrossTableCustomersContactPersons (customerId, contactPersonId) VALUES (@kunde_id, @person_id)";

        internal const string SelectSitesInCustomer = "SELECT siteId FROM dbo.CrossTableCustomersSites WHERE customerId = @kunde_id";

        internal const string InsertSiteToCustomerLink = "INSERT INTO dbo.CrossTableCustomersSites (customerId, siteId) VALUES (@kunde_id, @enhetskode)";

        internal const string SelectSiteCustomerBySite = "SELECT customerId FROM dbo.CrossTableCustomersSites WHERE siteId = @enhedskode";

        internal const string SelectSiteFromCustomerCompact = "SELECT siteId, customerId FROM dbo.CrossTableCustomersSites";

        /// <summary>
        /// The designer's string table; its texts are not part of the sources.
        /// </summary>
        internal static string alq(int id)
        {
            return "#" + id;
        }
    }
}
