namespace RalroLin.Api
{
    public static class AppTypes
    {
        /// <summary>
        /// Type ids are held as strings.
        /// </summary>
        public const string MINETEC = "1";
        public const string ATS8550 = "2";
        public const string ATS8520 = "3";

        /// <summary>
        /// The same ids by the kind of installation: standalone with its own communication
        /// server, and the two multiuser kinds.
        /// </summary>
        public const string TypeOnlineServer       = MINETEC;
        public const string TypeOnlineNoCommServer = ATS8550;
        public const string TypeOnlineH323         = ATS8520;
    }
}
