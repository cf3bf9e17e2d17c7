// ReSharper disable once CheckNamespace
namespace Components.Api
{
    /// <summary>
    /// Kinds of object an action targets; zero marks an undefined type.
    /// </summary>
    public enum KnownActionTypes
    {
        /// <summary>
        /// Undefined - error.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Area.
        /// </summary>
        Area = 1,

        /// <summary>
        /// Keypad.
        /// </summary>
        Keypad = 2,

        /// <summary>
        /// UserGroup.
        /// </summary>
        UserGroup = 3,

        /// <summary>
        /// Trigger.
        /// </summary>
        Trigger = 4,

        /// <summary>
        /// Doorgroup.
        /// </summary>
        DoorGroup = 5,

        /// <summary>
        /// Door.
        /// </summary>
        Door = 6,
    }

    /// <summary>
    /// Function groups used by the validator. NotSet is excluded from the duplicate-parameter
    /// check, and DoorGroupAccess may have only one distinct function per schedule.
    /// </summary>
    public enum KnownFunctionsGroups
    {
        /// <summary>
        /// Undefined - error.
        /// </summary>
        NotSet = 0,

        /// <summary>
        /// Area.
        /// </summary>
        AreaSet = 1,

        /// <summary>
        /// Area.
        /// </summary>
        AreaShunt = 2,

        /// <summary>
        /// Area.
        /// </summary>
        AreaProhibitUnset = 3,

        /// <summary>
        /// Area.
        /// </summary>
        AreaChime = 4,

        /// <summary>
        /// Keypad.
        /// </summary>
        KeypadState = 5,

        /// <summary>
        /// UserGroup.
        /// </summary>
        UserGroupPrivileges = 6,

        /// <summary>
        /// UserGroup.
        /// </summary>
        UserGroupAreaAccess = 7,

        /// <summary>
        /// Trigger.
        /// </summary>
        TriggerState = 8,

        /// <summary>
        /// Door Group.
        /// </summary>
        DoorGroupAccess = 9,

        /// <summary>
        /// Door.
        /// </summary>
        DoorRte=10,

        /// <summary>
        /// Door.
        /// </summary>
        DoorLowSecurity=11,

        /// <summary>
        /// Door.
        /// </summary>
        DoorUnlocked = 12,
    }

    /// <summary>
    /// How a function's parameters are chosen; Matrix means group and door pairs held in
    /// Action.Matrix.
    /// </summary>
    public enum KnownParameterTypes
    {
        /// <summary>
        /// Default.
        /// </summary>
        Default = 0,
        
        /// <summary>
        /// Mode.
        /// </summary>
        Mode = 1,
        
        /// <summary>
        /// Matrix.
        /// </summary>
        Matrix = 2,
    }
}
