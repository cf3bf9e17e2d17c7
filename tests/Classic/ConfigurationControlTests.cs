using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

namespace Classic.Tests
{
    /// <summary>
    /// The Classic configuration editor's value rules (025): the seven-part address a panel property takes, the
    /// h:m:s durations it stores as seconds, and the alarm entry picker's range.
    /// </summary>
    public class ConfigurationControlTests
    {
        /// <summary>
        /// The grid's drop-down service and the edited row, as the property grid hands them to an editor.
        /// </summary>
        private sealed class Grid : ITypeDescriptorContext, IWindowsFormsEditorService, IServiceProvider
        {
            public CheckedListBox List;

            public object Instance { get; } = new ZalvaRel.Configuration.PropBag(null, 7, null, null);
            public IContainer Container => null;
            public PropertyDescriptor PropertyDescriptor => null;
            public void OnComponentChanged() { }
            public bool OnComponentChanging() => true;
            public object GetService(Type serviceType) => serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            public void CloseDropDown() { }
            public void DropDownControl(Control control) => List = control.Controls.OfType<CheckedListBox>().Single();
            public DialogResult ShowDialog(Form dialog) => DialogResult.OK;
        }

        /// <summary>
        /// A standard alarm entry is picked from 1 to 255, its list editable, and an empty value shows its default
        /// (138) checked.
        /// </summary>
        [Fact]
        public void StandardAlarmEntriesArePickedFromTheirWholeRange()
        {
            var grid = new Grid();

            new StandardItemTemplate().EditValue(grid, grid, "");

            Assert.Equal(Enumerable.Range(1, 255), grid.List.Items.Cast<int>());
            Assert.Equal(new[] { 138 }, grid.List.CheckedItems.Cast<int>());
            Assert.True(grid.List.Enabled);
        }

        /// <summary>
        /// The alternate alarm entry's picker keeps its default (its list is not edited): opened and closed on a
        /// stored value, it gives the value back.
        /// </summary>
        [Fact]
        public void AlternateAlarmEntryPickerKeepsTheStoredValue()
        {
            var grid = new Grid();

            Assert.Equal("255", new AlternateItemTemplate().EditValue(grid, grid, "255"));
        }

        [Fact]
        public void SevenPartAddressesFollowTheModuleRules()
        {
            var validator = new SevenPartAddressValidator();

            Assert.True(validator.Validate(null, ""));
            Assert.True(validator.Validate(null, "0.0.0.0.0.0.0"));
            Assert.True(validator.Validate(null, "40.1.2.3.4.5.6"));
            Assert.True(validator.Validate(null, "26.0.0.3.4.5.255"));
            // A module below 32 takes no first two parts, module 0 no parts at all, and 25 or 49 is no module.
            Assert.ThrowsAny<Exception>(() => validator.Validate(null, "26.1.0.0.0.0.0"));
            Assert.ThrowsAny<Exception>(() => validator.Validate(null, "0.0.0.0.0.0.1"));
            Assert.ThrowsAny<Exception>(() => validator.Validate(null, "25.0.0.0.0.0.0"));
            Assert.ThrowsAny<Exception>(() => validator.Validate(null, "49.0.0.0.0.0.0"));
            Assert.ThrowsAny<Exception>(() => validator.Validate(null, "40.1.2.3.4.5.256"));
            Assert.ThrowsAny<Exception>(() => validator.Validate(null, "40.1.2.3.4.5"));
        }

        [Fact]
        public void DurationsAreShownAsHoursMinutesSecondsAndReadBackAsSeconds()
        {
            var converter = new DurationStringConverter();

            Assert.Equal("01:01:01", converter.ConvertTo(null, null, 3661, typeof(string)));
            Assert.Equal("00:00:00", converter.ConvertTo(null, null, DBNull.Value, typeof(string)));
            Assert.Equal(3661, converter.ConvertFrom(null, null, "01:01:01"));
            Assert.True(converter.Validate(null, "1:02:03.5"));
            Assert.False(converter.Validate(null, "1:02"));
        }
    }
}
