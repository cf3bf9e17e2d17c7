// Joined from EvteTix 012 (QueryParameters.cs, SettingsLayout): a field layout of DGPSensor_PID's device types.
using System.Data;
using System.Windows.Forms;
using BraleNix.Utilities;
using UdPluginApi;
using ZalvaRel.Configuration;
using System.Resources;

/// <summary>
/// Plain holder of query settings with no validation. Every field is left at its default until it
/// is set.
/// </summary>
internal sealed class QueryParameters
{
    private IDbCommand _command;
    private string _text;
    private string _title;
    private string _code;
    private int _size;
    private string _prefix;
    private string _suffix;
    private CompareOperator _context;
    private bool _active;
    public QueryParameters()
    {
    }

    public IDbCommand GetCommand()
    {
        return _command;
    }

    public void SetCommand(IDbCommand value)
    {
        _command = value;
    }

    public string GetText()
    {
        return _text;
    }

    public void SetText(string value)
    {
        _text = value;
    }

    public string GetTitle()
    {
        return _title;
    }

    public void SetTitle(string value)
    {
        _title = value;
    }

    public string GetCode()
    {
        return _code;
    }

    public void SetCode(string value)
    {
        _code = value;
    }

    public int GetSize()
    {
        return _size;
    }

    public void SetSize(int value)
    {
        _size = value;
    }

    public string GetPrefix()
    {
        return _prefix;
    }

    public void SetPrefix(string value)
    {
        _prefix = value;
    }

    public string GetSuffix()
    {
        return _suffix;
    }

    public void SetSuffix(string value)
    {
        _suffix = value;
    }

    public CompareOperator GetContext()
    {
        return _context;
    }

    public void SetContext(CompareOperator value)
    {
        _context = value;
    }

    public bool GetActive()
    {
        return _active;
    }

    public void SetActive(bool value)
    {
        _active = value;
    }
}

internal sealed class SettingsLayout : FieldLayoutBase, IDbTablePopulator
{
    /// <summary>
    /// Expects _numbers to have at least six elements, because index 5 is bound to the single
    /// lookup field.
    /// </summary>
    public void PopulateTable(IDbCommand com, TableLayoutPanel table, TypeMaker typeMaker, TextBox[] _numbers, 
        int Key)
    {
        // Initialize must run before fields are added, because AddLookupField uses the same table
        // the layout was set up for.
        Initialize(Key, com, table, 2, 1);
        AddLookupField(table, "TIMES_LIM", 0, LookupKind.None, _numbers[5]);
    }
}
