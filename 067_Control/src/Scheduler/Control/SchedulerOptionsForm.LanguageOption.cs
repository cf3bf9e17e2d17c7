namespace Scheduler.Control
{
    public partial class SchedulerOptionsForm
    {
        private sealed partial class LanguageOption
        {
            internal static LanguageOption FromCultureName(string culture)
            {
                return new LanguageOption(culture);
            }

            internal string GetCultureName()
            {
                return cultureInfo.Name;
            }
        }
    }
}
