/*
 * Console tool that, given a /removeendpoint argument, deletes endpoint rows from the SYS_CONFIG
 * table whose value matches the communication service's configured base address. Main prints the
 * resolved connection name, then calls RemoveEndPointEntry for each matching argument.
 * RemoveEndPointEntry reads the base address from the service's config file beside this executable
 * and gets a connection from OpenApplicationConnection. That method picks the connection string
 * named in the settings XML, or else the first one declared locally, then switches to the database
 * that PLUGINS lists for the UdPlugin class. Any exception is reported to standard error.
 */
using System;
using System.IO;
using System.Configuration;
using System.Data;
using System.Reflection;
using System.Data.Common;
using System.Security.Permissions;
using System.Security.Principal;
using System.Xml;
using System.Net;
using System.Net.Sockets;

using ZalvaRel;
using ZalvaRel.Extensions;

using Minetec;

namespace ATS8550ToolApp
{
    static class Program
    {
        static void Main(string[] args)
        {

            try
            {
                Console.WriteLine("ATS8550 Standalone tool application...");
                // The property reloads the settings file on every read and yields null when the
                // file or element is missing, shown here as a placeholder.
                Console.WriteLine("DatabaseConnectionName: {0}", DatabaseConnectionName ?? "<<null>>");


                // With no arguments the tool only prints these two lines and returns.
                if (args.Length == 0)
                {
                    return;
                }

                IPHostEntry hostEntry = Dns.GetHostEntry("");

                foreach (String item in args)
                {
                    // Only the text before the first colon is compared, ignoring case, so
                    // "/RemoveEndPoint:x" also matches, and each matching argument repeats the
                    // delete.
                    if (item.ToLower().Split(':')[0].ToLowerInvariant() == "/removeendpoint")
                    {
                        RemoveEndPointEntry();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is written, and Main then returns normally.
                Console.Error.WriteLine(ex.Message);
            }
        }

        private static void RemoveEndPointEntry()
        {
            XmlDocument xmlDocument = new XmlDocument()
            {
                PreserveWhitespace = false,
            };
            // The service's config file must sit in the same directory as this executable.
            string baseAddress = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ATS8550CommService.exe.config");
            xmlDocument.Load(baseAddress);
            // SelectSingleNode returns only the first matching add element, and a missing element
            // raises an exception that Main catches.
            XmlNode baseAddressKeysKey = xmlDocument.SelectSingleNode("//configuration/system.serviceModel/services/service/host/baseAddresses/add");
            String host = baseAddressKeysKey.Attributes["baseAddress"].InnerText;

            if (String.IsNullOrEmpty(host) == false)
            {
                host = host.Replace("ATS8550/CommunicationService/", String.Empty).Trim();

                using (DbConnection connection = OpenApplicationConnection())
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "DELETE FROM [SYS_CONFIG] WHERE [ID] LIKE 'endpoint%'" +
                                              "   AND [VALUE] LIKE @EP";
                        command.AddParameter("@EP", DbType.String, 1000).Value = host;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

       
        private static DbConnection OpenApplicationConnection()
        {
            ConnectionStringsSection ConnectionStrings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection("connectionStrings") as ConnectionStringsSection;
            // Decrypting the section in memory makes its connection strings readable below.
            if (ConnectionStrings != null && ConnectionStrings.SectionInformation.IsProtected)
            {
                ConnectionStrings.SectionInformation.UnprotectSection();
            }
            // A name from the settings file takes priority, and the first locally declared entry
            // is the fallback.
            string name = DatabaseConnectionName ?? FirstLocalConnectionName(ConnectionStrings);
            // A null name reaches the throw below.
            ConnectionStringSettings connectionStringsSectionSettings = name == null ? null : ConnectionStrings.ConnectionStrings[name];
            if (connectionStringsSectionSettings == null)
            {
                throw new Exception("No connection settings!");
            }
            // The factory is resolved from the entry's provider invariant name.
            DbConnection connection = DbProviderFactories.GetFactory(connectionStringsSectionSettings.ProviderName).CreateConnection();
            connection.ConnectionString = connectionStringsSectionSettings.ConnectionString;
            connection.Open();
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT [DBNAME] FROM [PLUGINS] WHERE [CLASS]=@CLASS";
                // If no PLUGINS row exists, ExecuteScalar gives null and ToString throws.
                command.AddParameter("@CLASS", DbType.Guid).Value = new Guid(UdPlugin.Class);
                string udatabase = command.ExecuteScalar().ToString();
                command.Parameters.Clear();
                // Doubling closing brackets keeps the name a single quoted identifier, so "a]b"
                // becomes "[a]]b]".
                command.CommandText = "USE [" + udatabase.Replace("]", "]]") + "];";
                command.ExecuteNonQuery();
            }
            // The caller owns the open connection and must dispose it.
            return connection;
        }

        private static string DatabaseConnectionName
        {
            get
            {
                try
                {
                    XmlDocument xmlDocument = new XmlDocument()
                    {
                        PreserveWhitespace = false
                    };
                    string settingsLocation = GetSettingsLocation();
                    xmlDocument.Load(settingsLocation);
                    XmlNode dbNode = xmlDocument.SelectSingleNode("/ServiceSettings/DatabaseConnection");
                    // An empty element is treated the same as a missing one.
                    return dbNode != null && !String.IsNullOrEmpty(dbNode.InnerText) ? dbNode.InnerText : null;
                }
                catch (Exception)
                {
                    // Any load or parse failure yields null, which makes callers fall back to the
                    // first local connection string.
                    return null;
                }
            }
        }

        private static string FirstLocalConnectionName(ConnectionStringsSection section)
        {
            foreach (ConnectionStringSettings settings in section.ConnectionStrings)
            {
                // IsPresent is true only for entries declared in this executable's own config
                // file, which skips inherited ones such as those from machine.config.
                if (settings.ElementInformation.IsPresent)
                {
                    return settings.Name;
                }
            }
            return null;
        }

        private static string GetSettingsLocation()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ATS8550CommServiceSettings.xml");
        }

    }
}
