// Joined from EvteTix 012 (IDbTablePopulator.cs): a field layout of DGPSensor_PID's device types.
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;

/// <summary>
/// Fills the panel and text boxes from the database row selected by id.
/// </summary>
internal interface IDbTablePopulator
{
    void PopulateTable(IDbCommand command, TableLayoutPanel panel, TypeMaker typeMaker, TextBox[] textBoxes, int id);
}
