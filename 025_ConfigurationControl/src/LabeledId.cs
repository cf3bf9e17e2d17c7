/// <summary>
/// Pairs an integer id with a name, both changeable within the assembly. ToString passes them to a
/// StringTable format string, the id as argument 0 and the name as argument 1.
/// </summary>
internal sealed class LabeledId
{
    private int m_Id;
    private string m_Name;

    public LabeledId(int id, string name)
    {
        SetId(id);
        SetName(name);
    }

    public int GetId()
    {
        return m_Id;
    }

    internal void SetId(int id)
    {
        m_Id = id;
    }

    public string GetName()
    {
        return m_Name;
    }

    internal void SetName(string name)
    {
        m_Name = name;
    }

    public override string ToString()
    {
        return string.Format(StringTable.ni(-593020569), GetId(), GetName());
    }
}
