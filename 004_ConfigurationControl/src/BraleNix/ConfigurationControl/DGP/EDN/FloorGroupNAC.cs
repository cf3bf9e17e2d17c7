// Joined from ZENBEZA 036_ZENBEZA/src/ZENBEZA/ConfigurationControl/DGP/EUDC/FloorGroupNAC.cs (the floor-group form UIDCFloorGroup hosts).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace BraleNix.ConfigurationControl.DGP.EDN
{
    public partial class FloorGroupNAC : Form
    {
        /// <summary>
        /// Keyed by group number, so two rows with the same group number make Add throw
        /// ArgumentException while loading.
        /// </summary>
        private readonly Dictionary<int, FloorGroupOption> _devices;
        private int m_regionId;
        private int m_floorValue;
        private string m_selectProp;
        private string m_tableName;

        /// <summary>
        /// The texts of ZENBEZA's hidden string table by number, as joined; the table is not in the
        /// tree, so each gives its number.
        /// </summary>
        private static string ZenbezaText(int id)
        {
            return "#" + id;
        }

        public FloorGroupNAC()
        {
            InitializeComponent();
            _devices = new Dictionary<int, FloorGroupOption>();
        }

        /// <summary>
        /// Load terminal and floor_group group-value and synchronize to control.
        /// </summary>
        /// <param name="command">db connection command</param>
        /// <param name="propID">set floor_group value The field number</param>
        /// <param name="tablename">target table name</param>
        /// <param name="panelID">system  number</param>
        /// <param name="idValue">primeray key value</param>
        public void LoadData(IDbCommand command, string propID, string tablename, int panelID, int idValue)
        {
            m_regionId = idValue;
            m_selectProp = propID;
            m_tableName = tablename;

            string sql = ZenbezaText(908870337);
            command.CommandText = sql;

            command.Parameters.Clear();

            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = ZenbezaText(908912285);
            parameter.DbType = DbType.Int32;
            parameter.Value = panelID;
            command.Parameters.Add(parameter);
            object[] values = null;
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    // Columns are read by position: 0 is the id, 1 the group number, 2 the display
                    // name.
                    _devices.Add(Convert.ToInt32(values[1]), new FloorGroupOption(Convert.ToInt32(values[0]), Convert.ToInt32(values[1]), values[2].ToString()));
                }
            }

            if (_devices.Count > 0)
            {
                comNAC.Items.AddRange(_devices.Values.ToArray());
                comNAC.SelectedIndex = 0;
            }
            else
            {
                // With no groups to choose, the form falls back to "none", which SaveData stores
                // as 0.
                chkNAC.Checked = true;
            }

            sql = String.Format(ZenbezaText(908870298),m_selectProp, m_tableName);
            command.CommandText = sql;

            command.Parameters.Clear();

            parameter = command.CreateParameter();
            parameter.ParameterName = ZenbezaText(908870209);
            parameter.DbType = DbType.Int32;
            parameter.Value = m_regionId;
            command.Parameters.Add(parameter);

            // A null or DBNull result converts to 0, which SetDataLayout treats as no group.
            m_floorValue = Convert.ToInt32(command.ExecuteScalar());

            SetDataLayout();
        }

        /// <summary>
        /// save control input to floorgroup
        /// </summary>
        /// <param name="command">db connection command</param>
        /// <param name="idValue">primeray key value</param>
        /// <returns></returns>
        public string SaveData(IDbCommand command, int idValue)
        {
            IDbDataParameter parameter;
            int groupValue;
            string nacDescription;
            // Checked means no group, and is stored as group 0; this is why 0 is also read back as
            // "none".
            if (chkNAC.Checked)
            {
                groupValue = 0;
                nacDescription = ZenbezaText(908870231);
            }
            else
            {
                var selectItem = comNAC.SelectedItem as FloorGroupOption;
                if (selectItem == null)
                {
                    // Returns a message instead of saving when nothing is selected, so no row is
                    // changed.
                    return ZenbezaText(908870232);
                }

                groupValue = selectItem.GroupNum;
                nacDescription = selectItem.ToString();
            }

            string sql = String.Format(ZenbezaText(908870249),
                m_tableName, m_selectProp);
            command.CommandText = sql;

            command.Parameters.Clear();

            parameter = command.CreateParameter();
            parameter.ParameterName = ZenbezaText(908870179);
            parameter.DbType = DbType.Int32;
            parameter.Value = groupValue;
            command.Parameters.Add(parameter);

            parameter = command.CreateParameter();
            parameter.ParameterName = ZenbezaText(908870209);
            parameter.DbType = DbType.Int32;
            parameter.Value = m_regionId;
            command.Parameters.Add(parameter);

            var execute = command.ExecuteNonQuery();
            // Zero affected rows means no row matched the id, and the caller gets a different text
            // instead of the description.
            return execute != 0 ? nacDescription : ZenbezaText(908870193);
        }

        private void SetDataLayout()
        {
            // The combo box is disabled explicitly as well, because the CheckedChanged handler
            // does not fire when the box is already checked.
            if (m_floorValue == 0)
            {
                comNAC.Enabled = false;
                chkNAC.Checked = true;
            }
            else
            {
                // A stored group that no longer exists leaves the first option selected from
                // LoadData, and the box stays unchecked.
                if (_devices.ContainsKey(m_floorValue))
                {
                    comNAC.SelectedItem = _devices[m_floorValue];
                }
            }
        }

        private void chkNAC_CheckedChanged(object sender, EventArgs e)
        {
            comNAC.Enabled = !chkNAC.Checked;
        }

        private sealed class FloorGroupOption
        {
            private int _id;
            private int _groupNum;
            private string _name;

            public FloorGroupOption(int id, int groupNum, string name)
            {
                Id = id;
                GroupNum = groupNum;
                Name = name;
            }

            public int Id
            {
                get { return _id; }
                set { _id = value; }
            }

            public int GroupNum
            {
                get { return _groupNum; }
                set { _groupNum = value; }
            }

            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            /// <summary>
            /// This text is both shown in the combo box and returned by SaveData as the saved
            /// description.
            /// </summary>
            public override string ToString()
            {
                return string.Format(ZenbezaText(908869951), GroupNum, Name);
            }
        }
    }
}
