/*
 * Provides a base UITypeEditor whose virtual ToDisplayValue turns raw row data into a display
 * value, returning an empty string unless overridden.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;

namespace ZalvaRel.Configuration;

public class UITypeEditorDisplay : UITypeEditor
{
    public UITypeEditorDisplay()
    {
    }

    public virtual object ToDisplayValue(List<Object[]> data, TypeMaker typeMaker)
    {
       return string.Empty;
    }
}
