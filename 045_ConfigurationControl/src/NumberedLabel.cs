/*
 * Holds an id, number and label; ToString renders Number 3, Label A as (<localized Range text>
 * 3-A).
 */
using System;
using IXRIREL.Config;

internal struct NumberedLabel
{
    public NumberedLabel(int id, int number, string label)
    {
        Id = id;
        Number = number;
        Label = label;
    }

    public override string ToString()
    {
        return string.Format("({0} {1}-{2})", CultureResources.GetString("Range"), Number, Label);
    }

    public int Id;
    public int Number;
    public string Label;
}
