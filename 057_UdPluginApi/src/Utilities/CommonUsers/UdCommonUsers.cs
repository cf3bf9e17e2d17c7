/*
 * Groups shared common-user constants: a duress enum with alias names, integer property ids, user
 * index bounds and a scheduler action name.
 */
namespace UdPluginApi.Utilities.CommonUsers
{
    public static class UdCommonUsers
    {
        /// <summary>
        /// Unaliased members number from zero: None 0, Disabled 1, IncrementLastDigit 2,
        /// AddLastDigit 3, AddFirstDigit 4. A member added after Undefined would implicitly take
        /// None plus one, which is 1 and collides with Disabled, so any new member needs an
        /// explicit value.
        /// </summary>
        public enum Duress
        {
            None,
            Disabled,
            IncrementLastDigit,
            AddLastDigit,
            AddFirstDigit,
            /// <summary>
            /// Each alias shares its target's value, so Enum.Parse of IncLastDigit yields 2, equal
            /// to IncrementLastDigit.
            /// </summary>
            IncrementedLastDigit = IncrementLastDigit,
            // The names the EvteTix configuration editor (012) uses.
            Disable = Disabled,
            IncLastDigit = IncrementLastDigit,
            // The name the ZENBEZA configuration editor (036) gives the unset value.
            Undefined = None
        }

        /// <summary>
        /// Being const, these ids are copied into calling assemblies at compile time, so
        /// renumbering one requires those callers to be rebuilt.
        /// </summary>
        public static class Property
        {
            public const int LastName = 1001;
            public const int FirstName = 1002;
            public const int FullName = 1003;
            public const int Company = 1004;
            public const int Department = 1005;
            public const int Street = 1006;
            public const int City = 1007;
            public const int Country = 1008;
            public const int AreaCode = 1009;
            public const int EMail = 1010;
            public const int Phone = 1011;
            public const int Fax = 1012;
            public const int Pin = 2001;
            public const int Card = 2002;
            public const int MobilePhone = 2003;
            public const int Trace = 2004;
            public const int Privileged = 2005;
            public const int ExtendedAccess = 2006;
        }

        public static class UserIndex
        {
            /// <summary>
            /// Any is 0, one below Min, so it never equals an index at or above Min.
            /// </summary>
            public const int Any = 0;
            public const int Min = 1;
        }
        public static class Scheduler
        {
            public const string WriteUsersActionName = "writeusers";
        }
    }
}
