/*
 * Serializable pairing of an integer Id with a display Name.
 */
using System;

namespace Classic.Utilities
{
    [Serializable]
    public class IdName
    {
        public IdName()
        {
        }

        public int Id { get; set; }

        public string Name { get; set; }
    }
}
