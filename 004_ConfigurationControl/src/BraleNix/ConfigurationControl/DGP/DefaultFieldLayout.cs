// Joined from EvteTix 012 (DefaultFieldLayout.cs): a field layout of DGPSensor_PID's device types.
using System;
using System.Data;
using System.Windows.Forms;

using ZalvaRel.Configuration;

/// <summary>Class responsible for initialization of ped detector</summary>
internal sealed class DefaultFieldLayout : FieldLayoutBase, IDbTablePopulator
{
    /// <summary>Default constructor</summary>
    public DefaultFieldLayout()            
       : base()
    {            
    }

    /// <summary>Initializes ped sensor fields</summary>
    /// <param name="cmd">Project database command</param>
    /// <param name="mainLayoutPanel">Project GUI host</param>        
    /// <param name="tm">Type maker</param>
    /// <param name="param">Controls containig values of ped sensors</param>
    /// <param name="inputNum">Input field number</param>
    public void PopulateTable(IDbCommand cmd, TableLayoutPanel mainLayoutPanel, TypeMaker tm, TextBox[] param, int inputNum)
    {
        // Initialization must come first because the Add* calls rely on it. The table gets two
        // columns and seven rows.
        Initialize(inputNum, cmd, mainLayoutPanel, 2, 7);
        // Rows 2 and 3 are enum fields that share one type, fed from param[0] and param[1].
        AddEnumField(mainLayoutPanel, StringLookup.Lookup(653585802), 2, tm.GetDefType(StringLookup.Lookup(653585818)), param[0]);
        AddEnumField(mainLayoutPanel, StringLookup.Lookup(653585913), 3, tm.GetDefType(StringLookup.Lookup(653585818)), param[1]);
        // Rows 5 and 6 use the default lookup kind and take param[5] and param[6]. Entries 2 to 4
        // of param are not used here.
        AddLookupField(mainLayoutPanel, StringLookup.Lookup(653585867), 5, default(FieldLayoutBase.LookupKind), param[5]);
        AddLookupField(mainLayoutPanel, StringLookup.Lookup(653585874), 6, default(FieldLayoutBase.LookupKind), param[6]);            
    }
}
