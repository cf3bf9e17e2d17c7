/*
 * A property-grid editor for a schedule's recurring dates. It opens a modal DeviceRangeForm and
 * shows the result as a comma list of calendar days. EditValue loads the current dates and
 * existing items from ScheduleRepository using the row key, then stores the dialog's result and
 * returns new display text. ToDisplayValue builds the same kind of text from raw table rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Forms;
using System.Data;
using ZalvaRel.Configuration;

internal sealed class ListValueEditor2 : UITypeEditorDisplay

{

    public override void PaintValue(PaintValueEventArgs iArgs /*unused*/)

    {

    }



    public override bool GetPaintValueSupported(ITypeDescriptorContext iContext /*unused*/)

    {

        return false;

    }



    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext iContext)

    {

        // Without a context the grid offers no editor button; otherwise a modal dialog.
        if (iContext == null)

        {

            return UITypeEditorEditStyle.None;

        }



        return UITypeEditorEditStyle.Modal;

    }



    [RefreshProperties(RefreshProperties.All)]

    public override object EditValue(ITypeDescriptorContext iContext, IServiceProvider iProvider, object iValue)

    {

        if (iContext == null || iProvider == null || iContext.Instance == null)

        {

            return base.EditValue(iProvider, iValue);

        }



        // The grid instance must be a PropBag. Its command, extra table data and panel id feed
        // every repository call below.
        PropBag bag = (PropBag)iContext.Instance;

        // The result is discarded, so this line only throws InvalidCastException when the
        // descriptor is of another type.
        _ = (PropertySpecDescriptor)(object)iContext.PropertyDescriptor;



        IDbCommand command = bag.DBCommand;

        TTableData tableData = bag.AdditionlData;



        DeviceRangeForm form = new DeviceRangeForm();
        form.BindDeviceTypes(bag.TypeMaker);



        // Read existing time ranges from database.

        List<RecurringDate> existingDates = ScheduleRepository.GetRecurringDates(command, (int)tableData.keyValuesList[0]);



        // The first key value of the row, cast to int, identifies the schedule in every repository
        // call.
        form.SetExistingItems(ScheduleRepository.GetExistingItems(command, (int)tableData.keyValuesList[0], bag.PanelID));

        form.LoadItems(existingDates);



        form.StartPosition = FormStartPosition.CenterParent;

        // Cancelling leaves both the value and the database unchanged.
        if (form.ShowDialog() != DialogResult.OK)

        {

            return iValue;

        }

        List<RecurringDate> newDates = form.GetItems();



        // The old and new lists are both passed to the update. If the update fails, the old value
        // is kept.
        if (!ScheduleRepository.UpdateRecurringDates(command, bag.PanelID, (int)tableData.keyValuesList[0], existingDates, newDates))

        {

            return iValue;

        }



        return ToDisplayValue(newDates);

    }



    private static string ToDisplayValue(IEnumerable<RecurringDate> iDates)

    {

        StringBuilder text = new StringBuilder();



        // Keeps the order of iDates and leaves a trailing separator. For example, indexes 2 and 5
        // give day 2's text, ", ", day 5's text, ", ".
        foreach (CalendarDay day in iDates.Select(iTimePeriod => new CalendarDay(iTimePeriod.Index)))

        {

            text.Append(day.ToString() + ", ");

        }



        return text.ToString();

    }



    ///

    /// <summary>

    /// <see cref="UITypeEditorDisplay.ToDisplayValue(List{Object[]}, TypeMaker)"/>

    /// </summary>

    /// <param name="iValues">Table of integers containing time range indexes</param>

    /// <param name="iTypeMaker">Type maker, nevermind</param>

    /// <returns>String built of time range indexes based on input</returns>

    public override object ToDisplayValue(List<object[]> iValues, TypeMaker iTypeMaker /*unused*/)

    {

        // No rows give an empty string rather than a separator.
        if (iValues.Count == 0)

        {

            return string.Empty;

        }



        List<int> indexes = new List<int>();



        StringBuilder text = new StringBuilder();

        // Retrieve all time range indexes and sort thenm.

        foreach (object[] iCurrentObjects in iValues.Where(iCurrentObjects => iCurrentObjects.Length != 0))

        {

            // Only the first column is read. DBNull is skipped, and any value other than a boxed
            // int fails the cast.
            int? iIndex = iCurrentObjects[0] is DBNull ? null : (int?)iCurrentObjects[0];

            if (iIndex.HasValue)

            {

                indexes.Add(iIndex.Value);

            }

        }



        // Sorts ascending by an identity key built as an expression tree, e.g. [5, 2, 9] becomes
        // [2, 5, 9].
        IQueryable<int> queryable = indexes.AsQueryable<int>();

        {

            var param = Expression.Parameter(typeof(int), "item");

            var lambda = Expression.Lambda<Func<int, int>>(param, param);

            indexes = queryable.OrderBy(lambda)

                               .ToList();

        }



        // Construct display string.

        foreach (CalendarDay item in indexes.Select(currentIndex => new CalendarDay(currentIndex)))

        {

            text.Append(item.ToString() + ", ");

        }



        return text.ToString();

    }

}
