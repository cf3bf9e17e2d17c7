/*
 * Groups three string constants visible only inside this assembly, with no state or behaviour.
 */
using System;

namespace Minetec
{
    static class UdPlugin
    {
        internal const string Class = "afff4abe-bc41-43f8-bd27-60bbd039f467";
        internal const string DBSuffix = "_Application";
        internal const string Version = "0.16";
    }
}
