/*
 * A builder that fills a TableLayoutPanel with editors, using a database command, type maker, text
 * boxes and panel id.
 */
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal interface ITypeEditorBuilder
{
    void BuildEditors(IDbCommand command, TableLayoutPanel panel, TypeMaker typeMaker, TextBox[] textBoxes, int panelId);
}
