namespace ClassicPlugin.GUI
{
    /// <summary>
    /// The names of the diagnostics view's texts in Classic.Config.CultureResources.
    /// </summary>
    internal static class StringId
    {
        public const string DL__Diagnostics__button_Save = "DL__Diagnostics__button_Save";
        public const string DL__Diagnostics__checkBox_ImageSave = "DL__Diagnostics__checkBox_ImageSave";
        public const string DL__Diagnostics__checkBox_NumSave = "DL__Diagnostics__checkBox_NumSave";
        public const string DL__Diagnostics__groupBox_ADJ = "DL__Diagnostics__groupBox_ADJ";
        public const string DL__Diagnostics__groupBox_IMG = "DL__Diagnostics__groupBox_IMG";
        public const string DL__Diagnostics__groupBox_Numeric = "DL__Diagnostics__groupBox_Numeric";
        public const string DL__Diagnostics__label_ADJInit = "DL__Diagnostics__label_ADJInit";
        public const string DL__Diagnostics__label_ADJVpos = "DL__Diagnostics__label_ADJVpos";
        public const string DL__Diagnostics__label_ADJVref = "DL__Diagnostics__label_ADJVref";
        public const string DL__Diagnostics__label_Gain = "DL__Diagnostics__label_Gain";
        public const string DL__Diagnostics__label_Offset = "DL__Diagnostics__label_Offset";
        public const string DL__Diagnostics__label_Span = "DL__Diagnostics__label_Span";
    }
}
