/*
 * Attribute that carries a table name, set only through its constructor and read-only afterwards.
 */
using System;

namespace ZalvaRel.Configuration
{
    public class DbTable : Attribute
    {
        private string _name;

        public DbTable(string name)
        {
            Setname(name);
        }

        public string Name => _name;

        private void Setname(string value)
        {
            _name = value;
        }
    }
}
