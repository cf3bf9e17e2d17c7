namespace Classic.Config
{
    /// <summary>
    /// The names of the family's texts in CultureResources, and the walk-test form's (024 WalkTestForm) format texts.
    /// </summary>
    public static class Resources
    {
        public const string FrmWt009 = "FrmWt009";
        // FrmWt010, FrmWt011, MsgSep and TextBranchPosition are the walk-test form's format texts (its progress,
        // a position's result suffix, the separator of a list of positions, a position's label, whose second word
        // the form reads back as its number): data the tree lacks, in its plainest form.
        public const string FrmWt010 = "{0} %";
        public const string FrmWt011 = " {0}";
        public const string FrmWt012 = "FrmWt012";
        public const string FrmWta000 = "FrmWta000";
        public const string FrmWta001 = "FrmWta001";
        public const string FrmWta002 = "FrmWta002";
        public const string FrmWta003 = "FrmWta003";
        public const string FrmWta004 = "FrmWta004";
        public const string FrmWta005 = "FrmWta005";
        public const string FrmWta006 = "FrmWta006";
        public const string FrmWta007 = "FrmWta007";
        public const string FrmWta008 = "FrmWta008";
        public const string FrmWta009 = "FrmWta009";
        public const string FrmWta010 = "FrmWta010";
        public const string FrmWtd005 = "FrmWtd005";
        public const string FrmWtd006 = "FrmWtd006";
        public const string MsgSep = ", ";
        public const string TextBranchPosition = "{0} {1}";
    }
}
