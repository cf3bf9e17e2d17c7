/*
 * Holds a command plus seven values and a flag, each read and written through a Get/Set pair with
 * no checks; unset fields keep their defaults of null, 0 or false. The accessor names differ from
 * the field names: SetTitle stores into sn, and GetRecordId reads panelNodeID.
 */
using System.Data;

internal sealed class EditRequest
{
    private IDbCommand cmd;
    private string nickName;
    private string sn;
    private string swId;
    private int panelNodeID;
    private string model;
    private string mountType;
    private CompareOperator primary;
    private bool leak; //false

    public EditRequest()
    {
    }

    /// <summary>
    /// The command is only stored here; this class never runs or disposes it.
    /// </summary>
    public IDbCommand GetCommand()
    {
        return cmd;
    }

    public void SetCommand(IDbCommand val)
    {
        cmd = val;
    }

    public string GetName()
    {
        return nickName;
    }

    public void SetName(string val)
    {
        nickName = val;
    }

    public string GetTitle()
    {
        return sn;
    }

    public void SetTitle(string val)
    {
        sn = val;
    }

    public string GetCaption()
    {
        return swId;
    }

    public void SetCaption(string val)
    {
        swId = val;
    }

    public int GetRecordId()
    {
        return panelNodeID;
    }

    public void SetRecordId(int val)
    {
        panelNodeID = val;
    }

    public string GetDescription()
    {
        return model;
    }

    public void SetDescription(string val)
    {
        model = val;
    }

    public string GetNote()
    {
        return mountType;
    }

    public void SetNote(string val)
    {
        mountType = val;
    }

    public CompareOperator GetSource()
    {
        return primary;
    }

    public void SetSource(CompareOperator val)
    {
        primary = val;
    }

    public bool GetIsEnabled()
    {
        return leak;
    }

    public void SetIsEnabled(bool val)
    {
        leak = val;
    }
}
