/// <summary>
/// Lays out a 2 by 2 table with a duration enum combo in row 0 and a priority bit combo in row 1.
/// These are bound to iTextBoxes[2] and iTextBoxes[5], so six boxes are needed.
/// </summary>
internal sealed class PanelLayoutBinder : TableLayoutBuilder, ILayoutBinder

{

    public void BindControls(System.Data.IDbCommand iCommand, System.Windows.Forms.TableLayoutPanel iPanel, ZalvaRel.Configuration.TypeMaker iTypeMaker, System.Windows.Forms.TextBox[] iTextBoxes, int iPanelId)

    {

        Initialize(iPanelId, iCommand, iPanel, 2, 2);

        AddEnumComboBox(iPanel, "duration", 0, iTypeMaker.GetDefType(StringTable.GetString2(908893844)), iTextBoxes[2]);

        AddBitComboBox(iPanel, "priority", 1, TableLayoutBuilder.ValueScaleKind.DUD_DEFAULT, iTextBoxes[5]);

    }

}
