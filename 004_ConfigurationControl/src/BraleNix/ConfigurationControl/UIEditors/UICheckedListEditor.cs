/*
 * Edits a comma-separated list of the numbers 1 to 8 in a drop-down list of check boxes in the
 * property grid. EditValue parses the current string, checks the matching entries, shows the list
 * and, once the drop-down closes, joins the checked entries back into a string.
 */
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;

namespace BraleNix.ConfigurationControl.UIEditors
{
    public class UICheckedListEditor : UITypeEditor
    {
        IWindowsFormsEditorService edSvc;
        /// <summary>
        /// One list box serves every edit made through this editor instance; its items are cleared
        /// and rebuilt on each call.
        /// </summary>
        public CheckedListBox checklisbox = new CheckedListBox();

        public UICheckedListEditor()
        {
            checklisbox.CheckOnClick = true;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override bool IsDropDownResizable
        {
            get { return true; }
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            if (edSvc != null)
            {
                // Null or blank input checks nothing. Otherwise each comma part goes through
                // int.Parse, so "2,5" checks items 2 and 5, and a part that is not a number
                // throws.
                int[] selectedWeeks = string.IsNullOrWhiteSpace((string)value) ? new int[] { } : value
                                .ToString()
                                .Split(',')
                                .Select(x => int.Parse(x)).ToArray();

                // The keys are single digits, so sorting them as strings still yields the order 1
                // to 8.
                var weeks = new SortedDictionary<string, bool>();
                for (int x = 1; x < 9; x++)
                {
                    bool isSelected = selectedWeeks.Contains(x);
                    weeks.Add(x.ToString(), isSelected);
                }

                checklisbox.Items.Clear();
                foreach (var week in weeks)
                {
                    checklisbox.Items.Add(week.Key, week.Value);
                }

                // DropDownControl blocks until the drop-down closes, so the read-back below sees
                // the user's checks.
                edSvc.DropDownControl(checklisbox);
            }


            // Checked items come back in list order, so checking 5 and then 2 still gives "2,5".
            int i = 0;
            var items = new string[checklisbox.CheckedItems.Count];
            foreach (var item in checklisbox.CheckedItems)
            {
                items[i] = item.ToString();
                i++;
            }
            return string.Join(",", items);
        }
    }
}
