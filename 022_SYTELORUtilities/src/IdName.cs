/*
 * A serializable pair of a numeric id and a name.
 */
using System;

namespace SYTELOR.Utilities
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
