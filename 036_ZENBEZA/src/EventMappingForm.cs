/*
 * Modal editor for the event-mapping rows of one panel and device. The constructor gets runtime
 * enum types from TypeMaker and builds a TypeSignature from them. It then fills per-source item
 * lists from the database through BuildItemGroups, loads up to two stored rows with LoadRows, and
 * passes everything to an EventRowGrid docked in pnlInner. The grid turns OK on and off through
 * SetOkEnabled. On OK, btnOK_Click writes the grid rows as one stored-procedure call padded to
 * four value groups. A failure keeps the form open because btnOK_Click and
 * EventMappingForm_FormClosing work together. All database access shares the IDbCommand passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;

internal sealed partial class EventMappingForm : Form
{
    // Fields
    private IDbCommand command;

	/// <summary>
	/// panelId and deviceId fill the two placeholders of each rowQueries entry; panelId also fills
	/// sourceQueries and setCommandFormat.
	/// </summary>
	private int panelId;
	
	private int deviceId;

    private EventRowGrid grid;

    /// <summary>
    /// Supplies runtime enum types by name; both the constructor and the MFC filter in
    /// BuildItemGroups read from it.
    /// </summary>
    private TypeMaker typeMaker;

    /// <summary>
    /// {0} receives the comma-separated value groups built in btnOK_Click, and {1} receives the
    /// panel id.
    /// </summary>
    private string setCommandFormat = "EXEC uspVMUSetDevPanelInfo {0}, {1}";

    /// <summary>
    /// One format per saved row slot, in order: even slots take five values and odd slots four, and
    /// btnOK_Click always emits all four slots.
    /// </summary>
    private string[] rowValueFormats = new string[]
    {
        "'{0}', '{1}', {2}, {3}, {4}",
        "'{0}', '{1}', {2}, {3}",
        "'{0}', '{1}', {2}, {3}, {4}",
        "'{0}', '{1}', {2}, {3}"
    };

    /// <summary>
    /// Both queries select the same key pair; the second omits the SBDEVID column, and
    /// LoadRows uses column count to tell them apart.
    /// </summary>
    private string[] rowQueries = new string[]
    {
        "SELECT EQPTYPE, MFCDEVID, MFCPNLID, SBDEVID, NOTLINKLOGPROC FROM VMUDevPanelDef where EQPTYPE = {0} and MFCDEVID = {1}",
        "SELECT EQPTYPE, MFCDEVID, MFCPNLID, NOTLINKLOGPROC FROM VMUDevPanelDef where EQPTYPE = {0} and MFCDEVID = {1}"
    };

    /// <summary>
    /// Keys are matched without regard to case. A null query means the source offers no items and
    /// gets a null group; the other queries take the panel id as {0}.
    /// </summary>
    private Dictionary<string, string> sourceQueries = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
    {
        {
            "BCS",
            null
        },
        {
            "BIS",
            "SELECT distinct bis_seqnum, card_id from BCSBisCardCode where eap_panel_id = {0}"
        },
        {
            "BOB",
            null
        },
        {
            "R2R",
            "SELECT r.r2r_plc_no, LTRIM(RTRIM(p.plc_name)) plc_name FROM R2RAddr r, PLCAddr p WHERE (r.host_name <> '') AND (r.application = 'FDC') AND (r.panel_id = {0}) AND (r.panel_id = p.panel_id ) AND (r.r2r_plc_no = p.plc_no ) GROUP BY r.r2r_plc_no ,LTRIM(RTRIM(p.plc_name))"
        },
        {
            "BTS",
            null
        },
        {
            "EQUIPMENT",
            null
        },
        {
            "MFC",
            "SELECT m.link_pnl_id, LTRIM(RTRIM(p.plc_name)) plc_name FROM MFCDef m, PLCDef p WHERE (m.panel_id = p.panel_id) AND (m.link_pnl_id = p.plc_no) AND (m.panel_id = {0}) AND (m.link_pnl_id <> 0) GROUP BY m.link_pnl_id, LTRIM(RTRIM(p.plc_name))"
        },
        {
            "REPORT",
            null
        },
        {
            "SUBEQUIPMENT",
            null
        },
        {
            "SYSTEM",
            null
        },
        {
            "TOTALGLOBAL",
            null
        }
    };

    public EventMappingForm()
    {
        this.InitializeComponent();
    }

    public EventMappingForm(IDbCommand command, int panelId, int deviceId, TypeMaker typeMaker)
    {
        this.InitializeComponent();
        this.typeMaker = typeMaker;
        this.command = command;
        this.panelId = panelId;
		this.deviceId = deviceId;

        // The item groups are built from the parameter types, so the whole signature has to be
        // complete before the grid is created.
        TypeSignature signature = default(TypeSignature);
        signature.PrimaryType = typeMaker.GetDefType("EventSrcType");

        var values = System.Enum.GetValues(signature.PrimaryType);
        signature.ParameterTypes = new Type[values.Length];
        for (int index = 0; index < values.Length; index++)
        {
            // Each runtime EventSrcType value is matched by its integer to a name in the compiled
            // EventSrcType enum, and that name selects the parameter type, so ParameterTypes
            // follows the order that Enum.GetValues returns.
            var e = (int)values.GetValue(index);
            System.Enum.GetName(typeof(EventSrcType), e);
            signature.ParameterTypes[index] = typeMaker.GetDefType(System.Enum.GetName(typeof(EventSrcType), e));
        }

        signature.ReturnType = typeMaker.GetDefType("plcModeType");

        signature.ItemGroups = this.BuildItemGroups(signature.ParameterTypes);
        this.grid = new EventRowGrid(command, signature, this.LoadRows());
        // The grid reports through this delegate whether OK may be enabled.
        this.grid.RowStateCallback = new EventRowGrid.RowSourceCallback(this.SetOkEnabled);
        this.pnlInner.Controls.Add(this.grid);
        this.grid.Dock = DockStyle.Fill;
    }
    
    /// <summary>
    /// Runs each row query with the panel and device ids and turns only the first result row into
    /// an EventRow, mapping DBNull ids to -1. A DBNull first cell stops the loop, so no later query
    /// runs and at most two rows come back.
    /// </summary>
    private List<EventRow> LoadRows()
    {
        List<object[]> rows;
        List<EventRow> list = new List<EventRow>();
        string[] queries = this.rowQueries;
        for (int i = 0; i < queries.Length; i++)
        {
            string format = queries[i];
            string text = string.Format(format, this.panelId, this.deviceId);
            rows = DBMgr.GetArray(this.command, text);
            if (rows[0][0] == DBNull.Value)
            {
                break;
            }
            EventRow row = new EventRow();
            row.PrimaryId = (int)rows[0][0];
            if (rows[0][1] == DBNull.Value)
            {
                row.SecondaryId = -1;
            }
            else
            {
                row.SecondaryId = (int)rows[0][1];
            }
            if (rows[0][2] == DBNull.Value)
            {
                row.TertiaryId = -1;
            }
            else
            {
                row.TertiaryId = (int)rows[0][2];
            }
            // Four columns means the query without SBDEVID, so column 3 is the active flag and
            // QuaternaryId keeps its default of 0.
            if (rows[0].Length == 4)
            {
                row.IsActive = (bool)rows[0][3];
            }
            else
            {
                if (rows[0][3] == DBNull.Value)
                {
                    row.QuaternaryId = -1;
                }
                else
                {
                    row.QuaternaryId = (int)rows[0][3];
                }
                row.IsActive = (bool)rows[0][4];
            }
            list.Add(row);
        }
        return list;
    }

    private void SetOkEnabled(bool enabled)
    {
        this.btnOK.Enabled = enabled;
    }

    /// <summary>
    /// Builds one item group per parameter type, in the same order, so group i belongs to parameter
    /// i; sources with a null query get a null entry to keep the positions aligned.
    /// </summary>
    private IList<IList<ItemData>> BuildItemGroups(Type[] types)
    {
        List<ItemData> list;
        var groups = new List<IList<ItemData>>();
        ItemData itemData;
        List<object[]> rows;
        foreach (Type type in types)
        {
            string text = type.ToString();
            EventSrcType sourceType = (EventSrcType)System.Enum.Parse(typeof(EventSrcType), text, true);
            string query = this.sourceQueries[text];
            list = new List<ItemData>();
            if (query == null)
            {
                groups.Add(null);
            }
            else
            {
                string enumName;
                string commandText = string.Format(query, this.panelId);
                rows = DBMgr.GetArray(this.command, commandText);
                // Of the sources that reach this point, only MFC goes without the leading panel
                // item, whose value is 0.
                if (sourceType != EventSrcType.SUBEQUIPMENT && sourceType != EventSrcType.EQUIPMENT && sourceType != EventSrcType.MFC)
                {
                    itemData = new ItemData(CultureResources.GetString("ePanel_PanelStr"), 0, false);
                    list.Add(itemData);
                }
                // With no rows, BIS falls back to card ids 1 to 255 and R2R to numbers 1 to 6,
                // both after the panel item, so an empty BIS result gives 256 items.
                if (sourceType == EventSrcType.BIS && rows.Count == 0)
                {
                    for (int cardId = 1; cardId <= 255; cardId++)
                    {
                        ItemData itemData2 = new ItemData(CultureResources.GetString("ePanel_CardIdStr"), cardId, false);
                        list.Add(itemData2);
                    }
                    groups.Add(list);
                }
                else if (sourceType == EventSrcType.R2R && rows.Count == 0)
                {
                    for (int plcNo = 1; plcNo <= 6; plcNo++)
                    {
                        ItemData itemData3 = new ItemData(CultureResources.GetString("ePanel_R2RStr"), plcNo, false);
                        list.Add(itemData3);
                    }
                    groups.Add(list);
                }
                else if (sourceType == EventSrcType.MFC)
                {
                    // When plcModeType defines the value 40, every linked id except this device is
                    // kept; otherwise only ids below it are kept. Example: device 3 with ids 1, 3
                    // and 5 keeps 1 and 5 in the first case and just 1 in the second.
                    Predicate<int> predicate = (System.Enum.IsDefined(this.typeMaker.GetDefType("plcModeType"), 40)) ? new Predicate<int>(this.IsOtherDevice) : new Predicate<int>(this.IsBelowDevice);
                    foreach (object[] row in rows)
                    {
                        if (predicate((int)row[1]))
                        {
                            if (list == null)
                            {
                                list = new List<ItemData>();
                            }

                            itemData = new ItemData((string)row[0], (int)row[1], false);
                            list.Add(itemData);
                        }
                    }
                    groups.Add(list);
                }
                else
                {
                    // The remaining cases, BIS and R2R with at least one row, turn each row into
                    // an item with column 0 as its text and column 1 as its id.
                    Type nameType = null;
                    if (sourceType == EventSrcType.BCS)
                    {
                        nameType = this.typeMaker.GetDefType("BCSBisNodeKind");
                    }
                    else if (sourceType == EventSrcType.EQUIPMENT)
                    {
                        nameType = this.typeMaker.GetDefType("EquipmentTypeEx");
                    }
                    foreach (object[] row in rows)
                    {
                        enumName = null;
                        if (nameType != null)
                        {
                            enumName = System.Enum.GetName(nameType, (int)row[1]);
                        }
                        itemData = new ItemData((string)row[0], (int)row[1], enumName);
                        list.Add(itemData);
                    }
                    groups.Add(list);
                }
            }
        }
        return groups;
    }

    /// <summary>
    /// Serializes the grid rows into four value groups and stores them with a single
    /// stored-procedure call.
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e)
    {
        string sql;
        EventRow row;
        int rowIndex;
        int fillIndex;
        List<EventRow> list = null;
        try
        {
            list = this.grid.GetRows();
            sql = string.Empty;
            rowIndex = 0;
            rowIndex = 0;
            while (rowIndex < list.Count)
            {
                row = list[rowIndex];
                string primaryId;
                // A value of -1 in the first two ids is written as null; in the other two it is
                // written as 0.
                if (row.PrimaryId == -1)
                {
                    primaryId = "null";
                }
                else
                {
                    primaryId = row.PrimaryId.ToString();
                }
                string secondaryId;
                if (row.SecondaryId == -1)
                {
                    secondaryId = "null";
                }
                else
                {
                    secondaryId = row.SecondaryId.ToString();
                }
                string tertiaryId;
                if (row.TertiaryId == -1)
                {
                    tertiaryId = "0";
                }
                else
                {
                    tertiaryId = row.TertiaryId.ToString();
                }
                string quaternaryId;
                if (row.QuaternaryId == -1)
                {
                    quaternaryId = "0";
                }
                else
                {
                    quaternaryId = row.QuaternaryId.ToString();
                }
                // Even slots use the five-value format, and odd slots use the four-value one
                // without QuaternaryId. A comma follows every slot except slot 3, so the list ends
                // without one.
                if (rowIndex % 2 == 0)
                {
                    sql += string.Format(this.rowValueFormats[rowIndex], new object[]
                    {
                            primaryId,
                            secondaryId,
                            tertiaryId,
                            quaternaryId,
                            Convert.ToInt16(row.IsActive)
                    });
                    sql += ",";
                }
                else
                {
                    sql += string.Format(this.rowValueFormats[rowIndex], new object[]
                    {
                            primaryId,
                            secondaryId,
                            tertiaryId,
                            Convert.ToInt16(row.IsActive)
                    });
                    if (rowIndex < 3)
                    {
                        sql += ",";
                    }
                }
                rowIndex++;
            }
            // Pads the unused slots with empty groups. Example: two grid rows fill slots 0 and 1,
            // then slots 2 and 3 get null ids, zero ids and an active flag of 0.
            fillIndex = rowIndex;
            while (fillIndex < 4)
            {
                if (fillIndex < 3)
                {
                    sql += string.Format(this.rowValueFormats[fillIndex], new object[]
                    {
                            "null",
                            "null",
                            "0",
                            "0",
                            0
                    });
                    sql += ",";
                }
                else
                {
                    sql += string.Format(this.rowValueFormats[fillIndex], new object[]
                    {
                            "null",
                            "null",
                            "0",
                            0
                    });
                }
                fillIndex++;
            }
            sql = string.Format(this.setCommandFormat, sql, this.panelId, this.deviceId);
            DBMgr.ModifyData(this.command, sql);
        }
        catch (Exception)
        {
            // Any failure names the grid's current row, counted from 1. It also clears the OK
            // button's DialogResult so that EventMappingForm_FormClosing keeps the form open.
            string message = string.Format(CultureResources.GetString("DevPanelEditor_SetData_Invalid"), this.grid.GetCurrentRowIndex() + 1);
            MessageBox.Show(this, message, CultureResources.GetString("WIP_001"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
            this.btnOK.DialogResult = DialogResult.None;
        }
    }

    /// <summary>
    /// Clicking OK starts closing the form with DialogResult OK. When btnOK_Click has flagged a
    /// failure with None, this handler cancels that close and restores OK on the button so the next
    /// click can close the form.
    /// </summary>
    private void EventMappingForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (this.btnOK.DialogResult == DialogResult.None)
        {
            this.btnOK.DialogResult = DialogResult.OK;
            e.Cancel = true;
        }
    }

    /// <summary>
    /// MFC filter used when plcModeType lacks the value 40: keeps only ids below this device.
    /// </summary>
    private bool IsBelowDevice(int id)
    {
        return id < this.deviceId;
    }

    /// <summary>
    /// MFC filter used when plcModeType defines the value 40: keeps every id except this device.
    /// </summary>
    private bool IsOtherDevice(int id)
    {
        return !(id == this.deviceId);
    }
}
