/*
 * Marker attribute with no data or behaviour of its own.
 */
using System;

namespace ZalvaRel.Configuration
{
    public class DbNotMapped : Attribute
    {
        public DbNotMapped()
        {
        }
    }
}
