/*
 * Carries the inputs of a lookup query as plain fields behind get/set method pairs, with no
 * validation. Until the matching setter runs, references are null, the panel id is zero and the
 * read-only flag is false.
 */
using System.Data;

internal sealed class QueryParameters
{
    /// <summary>
    /// Held by reference only; this class neither creates nor disposes the command.
    /// </summary>
    private IDbCommand command;
    private string selectText;
    private string keyField;
    private string valueField;
    /// <summary>
    /// Zero until SetPanelId is called.
    /// </summary>
    private int panelId;
    private string tableName;
    private string sortField;
    private LookupTableData tableData;
    private bool readOnly;

    public QueryParameters()
    {
    }

    public IDbCommand GetCommand()
    {
        return command;
    }

    /// <summary>
    /// Any holder of this object that changes the command's text or parameters affects every other
    /// user of the same command.
    /// </summary>
    public void SetCommand(IDbCommand value)
    {
        command = value;
    }

    public string GetSelectText()
    {
        return selectText;
    }

    public void SetSelectText(string value)
    {
        selectText = value;
    }

    public string GetKeyField()
    {
        return keyField;
    }

    public void SetKeyField(string value)
    {
        keyField = value;
    }

    public string GetValueField()
    {
        return valueField;
    }

    public void SetValueField(string value)
    {
        valueField = value;
    }

    public int GetPanelId()
    {
        return panelId;
    }

    public void SetPanelId(int value)
    {
        panelId = value;
    }

    public string GetTableName()
    {
        return tableName;
    }

    public void SetTableName(string value)
    {
        tableName = value;
    }

    public string GetSortField()
    {
        return sortField;
    }

    public void SetSortField(string value)
    {
        sortField = value;
    }

    public LookupTableData GetTableData()
    {
        return tableData;
    }

    public void SetTableData(LookupTableData value)
    {
        tableData = value;
    }

    public bool GetReadOnly()
    {
        return readOnly;
    }

    public void SetReadOnly(bool value)
    {
        readOnly = value;
    }
}//end QueryParameters
