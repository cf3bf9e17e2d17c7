// Names of the definition types 036's FunctionTypeEditor asks the TypeMaker for when it shows a stored function;
// written from that caller (no part or sibling family has it). Each value is its constant's name, as in BraleNix's
// Constants_TypeMaker (008).
namespace ZENBEZA.Utilities
{
    /// <summary>
    /// Names of the configuration types that TypeMaker.GetDefType builds from the definition files.
    /// </summary>
    public static class ConfigurationConfig
    {
        public const string FUNC_NO = "FUNC_NO";
        public const string LOOP_NO = "LOOP_NO";
        public const string LOUDSPEAKER_NO = "LOUDSPEAKER_NO";
    }
}
