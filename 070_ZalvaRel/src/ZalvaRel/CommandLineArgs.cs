using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace ZalvaRel
{
    /*
     *   Class CommandLineArgs to parse command line arguments
     */
    public class CommandLineArgs
    {
        private string[] cmdArgs;
        private Dictionary<string,string> args;

        public CommandLineArgs()
        {   
            // The first element is the program path, which is not a switch and so never enters
            // Args.
            this.cmdArgs = Environment.GetCommandLineArgs();
            this.ParseArgs();
        }
        /*
         *   getter setter fÃ¼r die Argumente des Commandlinetools
         */
        public Dictionary<string, string> Args { get => args; set => args = value; }
        public bool Enabled
        {
            get { return Args.Count > 0; }
        }

        /// <summary>
        /// Reading a switch that is absent throws KeyNotFoundException.
        /// </summary>
        internal string this[string ukz]
        {
            get
            {
                return Args[ukz];
            }
            set
            {
                Args[ukz] = value;
            }
        }
     
        private void ParseArgs()
        {
            this.Args = new Dictionary<string,string>();
            // Matches "/name=value", and "/name" or "-name" whose value is the next argument; a
            // split of 3 parts means name and value came in one argument, 2 parts a name alone.
            Regex regIdDeliminator = new Regex(@"^[/-](?<uklstring>[a-zA-Z_0-9]+)(?:[=](?<uklvalue>.+))?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            Regex trimQutationMarkRgx = new Regex(("\"(.*)\""), RegexOptions.IgnoreCase | RegexOptions.Compiled);
            string lastId = null;
            foreach (string s in cmdArgs)
            {
                string[] splitIdFromValue = regIdDeliminator.Split(s,3);
                // Split also returns the empty text after the match; it is dropped so the parts
                // are the text before, the name and the value.
                if (splitIdFromValue.Length > 1 && splitIdFromValue[splitIdFromValue.Length - 1].Length == 0)
                    Array.Resize(ref splitIdFromValue, splitIdFromValue.Length - 1);
                // A single part is a plain argument, taken as the value of a pending "/name="
                // switch that has none yet.
                if (splitIdFromValue.Length == 1)
                {
                    if (lastId != null)
                    {
                        // The first value for a name wins; later duplicates are ignored.
                        if (!this.Args.ContainsKey(lastId))
                        {
                            // Surrounding double quotes are removed from the value.
                            splitIdFromValue[0] = trimQutationMarkRgx.Replace(splitIdFromValue[0], "$1");
                            this.Args.Add(lastId, splitIdFromValue[0]);
                        }
                        lastId = null;
                    }
                }
                else if (splitIdFromValue.Length == 2)
                {
                    // A pending switch that never received a value is stored as an empty string.
                    if (lastId != null)
                    {
                        if (!this.Args.ContainsKey(lastId))
                            this.Args.Add(lastId, "");
                    }
                    lastId = splitIdFromValue[1];
                }
                else if (splitIdFromValue.Length == 3)
                {
                    if (lastId != null)
                    {
                        if (!this.Args.ContainsKey(lastId))
                            this.Args.Add(lastId, "");
                    }
                    lastId = splitIdFromValue[1];
                    if (!this.Args.ContainsKey(lastId))
                    {
                        splitIdFromValue[2] = trimQutationMarkRgx.Replace(splitIdFromValue[2], "$1");
                        this.Args.Add(lastId, splitIdFromValue[2]);
                    }
                    lastId = null;
                }
            }
            // A switch ending the command line without a value is also stored as an empty string.
            if (lastId != null)
            {
                if (!this.Args.ContainsKey(lastId))
                    this.Args.Add(lastId, "");
            }
        }

    }
}
