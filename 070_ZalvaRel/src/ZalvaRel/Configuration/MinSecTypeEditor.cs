/*
 * Draws and edits a bounded integer property in a property grid through a drop-down. PaintValue
 * paints a small image in the cell: one image when the value equals the spec's minimum, another
 * when it equals the maximum, and a neutral one otherwise. EditValue hosts a MinSecEditor form,
 * without borders, inside the grid's drop-down and returns that form's GetResult. Both methods
 * read limits from the PropertySpecDescriptor's pSpec. When the spec names a DevTypeConverter,
 * they fetch a StringConverter from the owning PropBag's TypeEditor to turn those limits into
 * numbers. Exceptions are caught, and are written to the failure log only when its LogOn is true.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace ZalvaRel.Configuration
{
    public class MinSecTypeEditor : UITypeEditorDisplay
    {
        /// <summary>
        /// Receives the errors caught in PaintValue and EditValue; nothing is written unless its
        /// LogOn flag is true.
        /// </summary>
        private readonly IUdFailureLog failureLog;
        protected bool clearButton;


        /// <summary>
        /// For the property grid, which creates editors by type; failures go to the trace.
        /// </summary>
        public MinSecTypeEditor() : this(TraceFailureLog.Instance)
        {
        }

        /// <summary>
        /// Lets a caller supply a failure log other than the trace log used by the parameterless
        /// constructor.
        /// </summary>
        public MinSecTypeEditor(IUdFailureLog failureLog)
        {
            this.failureLog = failureLog;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // DropDown makes the grid show an arrow button, and pressing it calls EditValue.
            return (UITypeEditorEditStyle.DropDown);
        }

        /// <summary>
        /// Returning true makes the grid call PaintValue whenever it draws the value cell.
        /// </summary>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            PropertySpecDescriptor psd = (PropertySpecDescriptor)context.PropertyDescriptor;
            return (true);
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            try
            {
                Bitmap btmp;
                PropertySpecDescriptor item;
                int valmin;
                int valmax;

                // The casts assume the grid instance is a PropBag and the descriptor a
                // PropertySpecDescriptor; any other type throws, is caught below and nothing is
                // drawn.
                TypeEditorClass te = ((PropBag)e.Context.Instance).TypeEditor;
                item = (PropertySpecDescriptor)e.Context.PropertyDescriptor;
                btmp = null;
                if (item.pSpec.DevTypeConverter != null)
                {
                    StringConverter objTypeConTmp;

                    // The (int) casts need ConvertFrom to return a boxed int. For example, with
                    // limits converting to 0 and 59, a value of 0 shows bitmapMin, 59 shows
                    // bitmapMax and 30 shows bitmapEmpty.
                    objTypeConTmp = te.GetEditor(item.pSpec.DevTypeConverter) as StringConverter;
                    valmin = (int)objTypeConTmp.ConvertFrom(item.pSpec.GetMinValue());
                    valmax = (int)objTypeConTmp.ConvertFrom(item.pSpec.MaxValue);
                    // This branch has no null check, and Convert.ToInt32(null) gives 0, so a null
                    // value matches a minimum of 0.
                    if (e.Value == DBNull.Value)
                    {
                        btmp = ImageLoader.LoadImage("bitmapEmpty");
                    }
                    else if (Convert.ToInt32(e.Value) == valmin)
                    {
                        btmp = ImageLoader.LoadImage("bitmapMin");
                    }
                    else if (Convert.ToInt32(e.Value) == valmax)
                    {
                        btmp = ImageLoader.LoadImage("bitmapMax");
                    }
                    else
                    {
                        btmp = ImageLoader.LoadImage("bitmapEmpty");
                    }
                }
                else
                {
                    // Without a converter, the limits go straight through Convert.ToInt32.
                    valmin = Convert.ToInt32(item.pSpec.GetMinValue());
                    valmax = Convert.ToInt32(item.pSpec.MaxValue);
                    // A null or empty-string value returns before drawing, so the cell stays
                    // blank.
                    if (e.Value != null)
                    {
                        if (!e.Value.Equals(string.Empty))
                        {
                            if (e.Value == DBNull.Value)
                            {
                                btmp = ImageLoader.LoadImage("bitmapEmpty");
                            }
                            else if (Convert.ToInt32(e.Value) == valmin)
                            {
                                btmp = ImageLoader.LoadImage("bitmapMin");
                            }
                            else if (Convert.ToInt32(e.Value) == valmax)
                            {
                                btmp = ImageLoader.LoadImage("bitmapMax");
                            }
                            else
                            {
                                btmp = ImageLoader.LoadImage("bitmapEmpty");
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }

                }
                Rectangle imgBounds = e.Bounds;
                // The image is stretched to fill the small paint rectangle the grid supplies.
                e.Graphics.DrawImage(btmp, imgBounds);

            }
            catch (Exception err)
            {
                if (this.failureLog.LogOn) this.failureLog.Write(string.Format(
                "Error in MinSecTypeEditor::PaintValue :\n{0}\n{1}",
                e,
                err));
            }


        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService edSvc;
            object result;

            try
            {
                // With no editor service, for example outside a property grid, the value is
                // returned unchanged.
                edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                PropBag temp = (PropBag)context.Instance;
                PropertySpecDescriptor item = (PropertySpecDescriptor)context.PropertyDescriptor;

                if (edSvc != null)
                {
                    MinSecEditor edCtrl;
                    StringConverter minMaxTpConv = null;
                    if (item.pSpec.DevTypeConverter != null)
                    {
                        // The converter passed on is null when the spec has no DevTypeConverter or
                        // the editor found is not a StringConverter.
                        minMaxTpConv = ((PropBag)context.Instance).TypeEditor.GetEditor(item.pSpec.DevTypeConverter) as StringConverter;
                    }

                    edCtrl = new MinSecEditor(value, item.pSpec.GetMinValue(), item.pSpec.MaxValue, item.pSpec.DefaultValue, minMaxTpConv, edSvc);
                    // A Form must have TopLevel false to be hosted as a child control in the
                    // drop-down; the remaining settings strip its window chrome.
                    edCtrl.TopLevel = false;
                    edCtrl.MaximizeBox = false;
                    edCtrl.MinimizeBox = false;
                    edCtrl.ControlBox = false;
                    edCtrl.ShowInTaskbar = false;
                    edCtrl.FormBorderStyle = FormBorderStyle.None;

                    // DropDownControl blocks until the drop-down closes, so GetResult is read only
                    // after the user is done.
                    edSvc.DropDownControl(edCtrl);
                    value = edCtrl.GetResult;
                    result = value;
                }
                else
                {
                    result = value;
                }
            }
            catch (Exception oops)
            {
                if (this.failureLog.LogOn) this.failureLog.Write(string.Format(
                "Error in AngleTypeEditor::EditValue in ({0}, {1}, @{2}) :\n{3}",
                context,
                provider,
                value,
                oops));
                // After a failure the grid receives null rather than the incoming value.
                result = null;
            }
            return (result);
        }

    }
}
