/// <summary>
/// Lays out a 2 by 1 table with a single priority bit combo in row 0, bound to iTextBoxes[5], so
/// six boxes are needed.
/// </summary>
internal sealed class SingleLayoutBinder : TableLayoutBuilder, ILayoutBinder

{

    public void BindControls(System.Data.IDbCommand iCommand, System.Windows.Forms.TableLayoutPanel iPanel, ZalvaRel.Configuration.TypeMaker iTypeMaker, System.Windows.Forms.TextBox[] iTextBoxes, int iPanelId)

    {

        Initialize(iPanelId, iCommand, iPanel, 2, 1);

        AddBitComboBox(iPanel, "priority", 0, TableLayoutBuilder.ValueScaleKind.DUD_DEFAULT, iTextBoxes[5]);

    }

}
