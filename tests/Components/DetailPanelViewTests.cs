using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Components.Calendar.Scheduler.DetailPanels.Modes.SpecialDays;
using Components.Framework.Mvvm.Implementations;
using Xunit;

namespace Tests.Components
{
    /// <summary>
    /// A details-panel screen's view as WindowService.BuildView finds it, by the view model's name ("…ViewModel" →
    /// "…View"): a name with no view gives no view (null). WPF does not run under Mono: the special-days view is
    /// found and loading it stops at WPF's assemblies; the schedule-details screen stops before, at its view
    /// model's colour (PresentationCore).
    /// </summary>
    public class DetailPanelViewTests
    {
        [Fact]
        public void TheSpecialDaysViewIsFoundAndStopsAtWpf()
        {
            MethodInfo buildView = typeof(WindowService).GetNestedTypes(BindingFlags.NonPublic)
                .Select(type => type.GetMethod("BuildView", BindingFlags.NonPublic | BindingFlags.Static)).Single(method => method != null);
            object screen = FormatterServices.GetUninitializedObject(typeof(SpecialDaysViewModel));

            Exception error = Assert.Throws<TargetInvocationException>(() => buildView.Invoke(null, new[] { screen })).InnerException;

            // The first load names the missing assembly; Mono answers later loads of the type with a TypeLoadException.
            Assert.True(error is System.IO.FileNotFoundException || error is TypeLoadException, error.ToString());
            Assert.Contains("Presentation", error.Message);
        }
    }
}
