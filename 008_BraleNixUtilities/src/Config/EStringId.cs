namespace BraleNix.Config
{
    /// <summary>
    /// Names of the report texts in the culture resources.
    /// </summary>
    public enum EStringId
    {
        IStrReportTitle,
        IStrRCleaningWaitMsg,
        IStrReport_GettingData,
        IStrReport_Passed,
        IStrReport_Failed,
        IStrReport_StartTime,
        IStrReport_AppliedBy,
        IStrReport_ActivationTitle,
        IStrReport_IsolatedZonesTitle,
        IStrReport_IsolatedZonesSubTitle
    }
}
