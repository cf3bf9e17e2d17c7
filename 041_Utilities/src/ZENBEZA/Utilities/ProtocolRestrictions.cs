/*
 * Tests whether a protocol falls within a restriction string. A plain integer means that value and
 * everything above it, and any other text is handed to IntegerIterator. Undefined ProtocolVersion
 * values never pass.
 */
using System;
using ZalvaRel;

namespace ZENBEZA.Utilities
{
    public class ProtocolRestrictions
    {
        private readonly IntegerIterator range;

        public ProtocolRestrictions(String restriction)
        {
            Int32 constant;

            range = Int32.TryParse(restriction, out constant)
                ? new IntegerIterator(constant, Int32.MaxValue)
                : new IntegerIterator(restriction);
        }

        public Boolean Contains(ProtocolVersion protocol)
        {
            return Enum.IsDefined(typeof(ProtocolVersion), protocol) && range.Contains((Int32)protocol);
        }
    }
}
