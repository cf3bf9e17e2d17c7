/*
 * Plain holder of a name, an id and a customer id, with no database access of its own; ToString
 * returns Name.
 */
using ConfigurationConfig.Api;
using ZalvaRel.Extensions;
using UdPluginApi.Framework;

namespace ConfigurationConfig.Customers
{
    public class SiteParenCustomer
    {
        private string name;
        private int id;
        private int customerId;


        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// The field is non-nullable, so an unset customer id reads as 0.
        /// </summary>
        public int CustomerId
        {
            get { return customerId; }
            set { customerId = value; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
