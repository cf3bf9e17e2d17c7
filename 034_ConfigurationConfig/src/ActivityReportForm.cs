using System.Data;
using System.Windows.Forms;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// Lists the activity log, newest first.
/// </summary>
internal sealed class ActivityReportForm : Form
{
    internal ActivityReportForm(IUdDbConnectionFactory connectionFactory, IUdFailureLog failureLog, string password)
    {
        Text = ConfigurationConfig.Properties.Resources.OperatorsActivityReportText;
        Width = 900;
        Height = 600;
        DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        Controls.Add(grid);

        DataTable table = new DataTable();
        using (IDbConnection connection = connectionFactory.CreateConnection())
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = "SELECT EVENT_DATE, SOURCE_NAME, ORIGINATOR_USER_NAME, DATA_1, DATA_2 FROM actlog ORDER BY EVENT_DATE DESC";
            using (IDataReader reader = command.ExecuteReader())
            {
                table.Load(reader);
            }
        }
        grid.DataSource = table;
    }
}
