/*
 * Carries three System.Type references for fuse, tamper and siren details; the constructor sets
 * nothing, so each property stays null until a caller assigns it.
 */
using System;

namespace Classic.Utilities
{
    public class EventDetailsEnumTypes
    {
        Type _fuseEnum;
        Type _tamperEnum;
        Type _sirenEnum;

        public EventDetailsEnumTypes()
        {
        }

        public Type FuseType
        {
            get { return _fuseEnum; }
            set { _fuseEnum = value; }
        }

        public Type TamperType
        {
            get { return _tamperEnum; }
            set { _tamperEnum = value; }
        }

        public Type SirenType
        {
            get { return _sirenEnum; }
            set { _sirenEnum = value; }
        }
    }
}
