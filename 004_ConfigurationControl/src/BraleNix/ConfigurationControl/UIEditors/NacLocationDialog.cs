// Written: the drop-down UIDCNACLocationEditorWithOnboard shows to pick the location of a notification output: the panel's
// onboard outputs (when asked) or a DGP position (DeviceDataAccess's tbldgposition), and the device behind a property.
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

namespace BraleNix.ConfigurationControl.UIEditors
{
    /// <summary>
    /// Lists the locations a notification output can have; a click picks one and closes the drop-down. Position 0 is
    /// the panel's onboard outputs.
    /// </summary>
    internal sealed class NacLocationDialog : Form
    {
        private const int OnboardPosition = 0;

        private readonly ListBox locationList = new ListBox { Dock = DockStyle.Fill };
        private readonly Action closeDropDown;
        private object selection;

        internal NacLocationDialog(IDbCommand command, TTableData tableData, string propertyId, TypeMaker typeMaker, bool withOnboard, Action closeDropDown)
        {
            this.closeDropDown = closeDropDown;
            selection = ReadPropertyValue(command, tableData, propertyId);
            Width = 260;
            Height = 200;
            Controls.Add(locationList);

            if (withOnboard)
                locationList.Items.Add(new Location(OnboardPosition, "Onboard"));
            command.Parameters.Clear();
            foreach (object[] row in DBMgr.GetArray(command, "SELECT position, dgptype FROM tbldgposition ORDER BY position"))
            {
                int position = Convert.ToInt32(row[0]);
                string kind = row[1] == DBNull.Value ? string.Empty : Enum.GetName(typeof(DgpClassCode), Convert.ToInt32(row[1]));
                locationList.Items.Add(new Location(position, string.Format("{0} {1}", position, kind)));
            }
            foreach (Location location in locationList.Items)
            {
                if (selection != null && selection != DBNull.Value && Convert.ToInt32(selection) == location.Position)
                    locationList.SelectedItem = location;
            }
            locationList.Click += LocationClick;
        }

        /// <summary>
        /// The class code and position of the device a row's property points at; a row with no location gives class 0 at
        /// position 0.
        /// </summary>
        internal static KeyValuePair<DgpClassCode, int> ReadLocation(IDbConnection connection, TTableData tableData, string propertyId)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                object value = ReadPropertyValue(command, tableData, propertyId);
                int position = value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
                return new KeyValuePair<DgpClassCode, int>(DeviceDataAccess.GetClassCode(connection, position), position);
            }
        }

        /// <summary>
        /// The picked position, or the row's value when none was picked.
        /// </summary>
        internal object GetSelection()
        {
            return selection;
        }

        private void LocationClick(object sender, EventArgs e)
        {
            Location location = locationList.SelectedItem as Location;
            if (location == null)
                return;
            selection = location.Position;
            closeDropDown?.Invoke();
        }

        /// <summary>
        /// The row's value of the property; the table and column names come from the definitions, the key is a parameter.
        /// </summary>
        private static object ReadPropertyValue(IDbCommand command, TTableData tableData, string propertyId)
        {
            command.Parameters.Clear();
            command.CommandText = string.Format("SELECT {0} FROM {1} WHERE {2} = @key", propertyId, tableData.tableName, tableData.keyFieldName);
            command.AddParameter("@key", DbType.Int64).Value = tableData.keyValuesList[0];
            return command.ExecuteScalar();
        }

        private sealed class Location
        {
            internal Location(int position, string caption)
            {
                Position = position;
                Caption = caption;
            }

            internal int Position { get; }

            internal string Caption { get; }

            public override string ToString()
            {
                return Caption;
            }
        }
    }
}
