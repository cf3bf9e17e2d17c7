/*
 * Attribute that carries a column name, set only through its constructor and read-only afterwards.
 */
using System;

namespace ZalvaRel.Configuration
{
    public class DbColumn : Attribute
    {
        private string _name;

        public DbColumn(string name)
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
