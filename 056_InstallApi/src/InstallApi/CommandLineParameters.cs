/*
 * Turns command-line arguments of the form /switch=value into named settings that can be looked up
 * later. The constructor maps each recognised switch to an internal key, for example /tp to "type"
 * and /pass to "password". GetParam reads those keys back, so callers ask for the internal key,
 * not the switch.
 */
using System;
using System.Collections.Generic;

namespace InstallApi
{
    class CommandLineParameters
    {
        private readonly IDictionary<string, string> args;

        internal CommandLineParameters(string[] cmdParam)
        {
            args = new Dictionary<string, string>();
            foreach (var line in cmdParam)
            {
                // Splitting into at most two parts keeps any later '=' in the value, so
                // "/pass=a=b" gives ["/pass", "a=b"]. An argument with no '=' gives one element,
                // so a recognised switch without a value throws on pair[1].
                string[] pair = line.Split(new[] { '=' }, 2);
                switch (pair[0])
                {
                    case "/tp":
                        // Add throws ArgumentException if the same switch is given twice.
                        args.Add("type", pair[1]);
                        break;
                    case "/s":
                        args.Add("server", pair[1]);
                        break;
                    case "/wa":
                        args.Add("wa", pair[1]);
                        break;
                    case "/login":
                        args.Add("login", pair[1]);
                        break;
                    case "/pass":
                        args.Add("password", pair[1]);
                        break;
                    case "/database":
                        args.Add("database", pair[1]);
                        break;
                    case "/drop":
                        args.Add("drop", pair[1]);
                        break;
                    case "/user":
                        args.Add("user", pair[1]);
                        break;
                    case "/assembly":
                        args.Add("assembly", pair[1]);
                        break;
                    case "/class":
                        args.Add("class", pair[1]);
                        break;
                    case "/userpasswd":
                        args.Add("userpasswd", pair[1]);
                        break;
                    case "/ver":
                        args.Add("ver", pair[1]);
                        break;
                    case "/group":
                        args.Add("group", pair[1]);
                        break;
                    case "/action":
                        args.Add("action", pair[1]);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns string.Empty, never null, for an absent setting, so callers can compare against
        /// literals such as "on" directly.
        /// </summary>
        internal string GetParam(string name)
        {
            string value;
            if (!args.TryGetValue(name, out value))
            {
                return string.Empty;
            }
            return value;
        }
    }
}
