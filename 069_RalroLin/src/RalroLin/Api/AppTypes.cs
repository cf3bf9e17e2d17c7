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
    }
}
