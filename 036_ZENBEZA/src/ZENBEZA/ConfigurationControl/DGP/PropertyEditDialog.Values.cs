// Written from its caller (DgpPropertyGridController's main-board page): the text of one entry, read as EvteTix 012's
// DGPItemList reads its ConfigurationEditorForm (the name the form loads for the entry), once per refresh.
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;

internal sealed partial class PropertyEditDialog
{
    internal static string GetPropertyValue(IDbCommand command, int sensorId, int hardwareId, TypeMaker typeMaker, Dictionary<int, string> names)
    {
        string name;
        if (!names.TryGetValue(hardwareId, out name))
        {
            using (var form = new PropertyEditDialog(sensorId, hardwareId, command.Connection, typeMaker))
            {
                name = form.GetNameText();
            }
            names.Add(hardwareId, name);
        }
        return name;
    }
}
