/// <summary>
/// The calendar's action texts (FunctionScheduleBuilder). Their resource file is in no part, so each
/// text is written in its plainest form from its name.
/// </summary>
internal static class Strings
{
    public const string Devices_System = "System";
    public const string Function_Arm = "Arm";
    public const string Function_Disarm = "Disarm";
    public const string Function_PanelControl = "Panel control";
    public const string Function_Pulse = "Pulse";
    public const string Function_SetArea = "Set area";
    public const string Function_SetArm = "Set arm";
    public const string Function_SetArmed = "Set armed";
    public const string Function_SetArmed_Private = "Set armed (private)";
    public const string Function_SetCounter = "Set counter";
    public const string Function_SetDisarm = "Set disarm";
    public const string Function_SetOutput = "Set output";
    public const string Function_SetSchedule = "Set schedule";
    public const string Function_SetSystemMode = "Set system mode";
    public const string Function_SetTimer = "Set timer";
    public const string Word_Off = "Off";
    public const string Word_On = "On";
}
