/*
 * Edits a property-grid string of comma-separated integers through a drop-down checked list of the
 * numbers 1 to 8. EditValue parses the current value into the set of checked numbers, refills the
 * list, and shows it. It then joins the texts of the checked items back with commas. The list box
 * is a field, so one instance is reused and refilled on every edit by the same editor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Collections.Generic;

namespace ZENBEZA.ConfigurationControl.UIEditors
{
    public class UICheckedListEditor : UITypeEditor
    {
        private IWindowsFormsEditorService editorService;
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
            get
            {
                return true;
            }
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            if (editorService != null)
            {
                //Get Range
                int[] range = ((!String.IsNullOrWhiteSpace((string)value)) ? ((string)value).Split(',').Select(x => Convert.ToInt32(x)).ToArray() : new int[] { });

                //Create Range
                SortedDictionary<string, bool> rangeDictionary = new SortedDictionary<string, bool>();
                // Keys are strings, so the SortedDictionary orders them by string comparison,
                // which for the single digits 1 to 8 equals numeric order. Numbers outside 1..8 in
                // the incoming value are dropped, and any non-numeric part has already made
                // Convert.ToInt32 throw.
                for (int rc = 1; rc < 9; rc++)
                {
                    bool rangeSelected = range.Contains(rc);
                    rangeDictionary.Add(rc.ToString(), rangeSelected);
                }
                checklisbox.Items.Clear();
                foreach (KeyValuePair<string, bool> item in rangeDictionary)
                {
                    checklisbox.Items.Add(item.Key, item.Value);
                }

                //Show List
                editorService.DropDownControl(checklisbox);
            }

            // Get checked range in compressed format.
            int count = 0;
            // This also runs when no editor service was found, and then it returns whatever the
            // list box still holds from an earlier edit, or an empty string. Example: value
            // "3,1,9" checks boxes 1 and 3, and if left unchanged the result is "1,3".
            string[] strRange = new string[checklisbox.CheckedItems.Count];
            foreach (var item in checklisbox.CheckedItems)
            {
                strRange[count] = item.ToString();
                count++;
            }

            return String.Join(",", strRange);
        }
    }
}
