/*
 * Serves as the property grid type editor for integer properties held in a PropBag. EditValue
 * opens one of the track-bar forms as a drop-down and returns its result, and PaintValue draws a
 * small image beside the value. The bounds, the default and an optional converter name come from
 * the property's PropertySpecDescriptor; the converter itself is resolved by name through the
 * bag's TypeEditor. Subclasses set clearButton to choose whether the drop-down offers Clear, and
 * failures in either path go to the failure log when it is on.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace ZalvaRel.Configuration
{
	public class TrackBarTypeEditorBase : UITypeEditorDisplay
	{
		/// <summary>
		/// Stays false unless a subclass sets it in its constructor; when true, TrackBarEditorClear
		/// is used instead of TrackBarEditor.
		/// </summary>
		protected bool clearButton;
		private readonly IUdFailureLog failureLog;

		public TrackBarTypeEditorBase(IUdFailureLog failureLog)
		{
			this.failureLog = failureLog;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			var descriptor = (PropertySpecDescriptor) context.PropertyDescriptor;
			return true;
		}

		/// <summary>
		/// Picks an image by comparing the value with the bounds: one for the minimum, one for the
		/// maximum, and a shared one for DBNull and every other value. E.g. with bounds 0 and 10, a
		/// value of 10 draws the maximum image and 5 draws the shared one; when both bounds are
		/// equal, the minimum check wins.
		/// </summary>
		public override void PaintValue(PaintValueEventArgs e)
		{
			try
			{
				var propBag = e.Context.Instance as PropBag;
				var typeEditor = propBag.TypeEditor;
				var descriptor = (PropertySpecDescriptor) e.Context.PropertyDescriptor;
				Bitmap bm = null;
				// With a converter, the bounds pass through their string forms and the converter
				// before Convert.ToInt32, the same way the drop-down form sets its track bar's
				// range; this branch uses its own set of image names.
				if (descriptor.pSpec.DevTypeConverter != null)
				{
					var converter = typeEditor.GetEditor(descriptor.pSpec.DevTypeConverter) as StringConverter;
					int iMin = Convert.ToInt32(converter.ConvertFrom(null, null, descriptor.pSpec.GetMinIntValue().ToString()));
					int iMax = Convert.ToInt32(converter.ConvertFrom(null, null, descriptor.pSpec.MaxValue));
					if (e.Value == DBNull.Value)
					{
						bm = ImageLoader.LoadImage(StringTable.mp(-649237067));
					}
					else if (Convert.ToInt32(e.Value) == iMin)
					{
						bm = ImageLoader.LoadImage(StringTable.mp(-649237051));
					}
					else if (Convert.ToInt32(e.Value) == iMax)
					{
						bm = ImageLoader.LoadImage(StringTable.mp(-649237036));
					}
					else
					{
						bm = ImageLoader.LoadImage(StringTable.mp(-649237067));
					}
				}
				else
				{
					int iMin = Convert.ToInt32(descriptor.pSpec.GetMinIntValue());
					int iMax = Convert.ToInt32(descriptor.pSpec.MaxValue);
					// Without a converter, a null or empty value draws nothing at all, while
					// DBNull still gets an image.
					if (e.Value == null)
					{
						return;
					}
					if (e.Value.Equals(string.Empty))
					{
						return;
					}
					if (e.Value == DBNull.Value)
					{
						bm = ImageLoader.LoadImage(StringTable.mp(-649236997));
					}
					else if (Convert.ToInt32(e.Value) == iMin)
					{
						bm = ImageLoader.LoadImage(StringTable.mp(-649236983));
					}
					else if (Convert.ToInt32(e.Value) == iMax)
					{
						bm = ImageLoader.LoadImage(StringTable.mp(-649236965));
					}
					else
					{
						bm = ImageLoader.LoadImage(StringTable.mp(-649236997));
					}
				}
				// DrawImage with a rectangle scales the image to the glyph area the grid provides.
				var rc = e.Bounds;
				e.Graphics.DrawImage(bm, rc);
			}
			catch (Exception exception)
			{
				// Any failure, such as a context instance that isn't a PropBag or an image that
				// won't load, skips the drawing; only the log records it.
				if (this.failureLog.LogOn)
				{
					this.failureLog.Write(String.Format(StringTable.mp(-649236971), e, exception));
				}
			}
		}

		/// <summary>
		/// Returns GetResult from the shown form, which is an int, or null when the text was left
		/// empty. Without the editor service, the value comes back unchanged, and on any failure
		/// the result is null.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
		{
			try
			{
				// fetch service
				var winFormsService = provider.GetService(typeof (IWindowsFormsEditorService)) as IWindowsFormsEditorService;
				var propBag = (PropBag) context.Instance;
				var descriptor = (PropertySpecDescriptor) context.PropertyDescriptor;
				if (winFormsService != null)
				{
					object obj = null;
					// The converter is optional. If the name resolves to something that isn't a
					// StringConverter, the 'as' casts below pass null and the form falls back to
					// plain Convert.ToInt32.
					if (descriptor.pSpec.DevTypeConverter != null)
					{
						var typeEditor = propBag.TypeEditor;
						obj = typeEditor.GetEditor(descriptor.pSpec.DevTypeConverter);
					}
					TrackBarEditorBase form;
					if (this.clearButton)
					{
						form = new TrackBarEditorClear(value,
						                               descriptor.pSpec.GetMinIntValue(),
						                               descriptor.pSpec.MaxValue,
						                               descriptor.pSpec.DefaultValue,
						                               obj as StringConverter,
						                               winFormsService);
					}
					else
					{
						form = new TrackBarEditor(value,
						                          descriptor.pSpec.GetMinIntValue(),
						                          descriptor.pSpec.MaxValue,
						                          descriptor.pSpec.DefaultValue,
						                          obj as StringConverter,
						                          winFormsService);
					}
					// form style
					form.TopLevel = false;
					// The form is hosted as a child control of the drop-down, so it must not be
					// top-level and has no frame or caption buttons.
					form.MaximizeBox = false;
					form.MinimizeBox = false;
					form.ControlBox = false;
					form.ShowInTaskbar = false;
					form.FormBorderStyle = FormBorderStyle.None;

					// Blocks until the drop-down closes, so GetResult reflects the user's last
					// choice.
					winFormsService.DropDownControl(form);
					value = form.GetResult;
					return value;
				}
				return value;
			}
			catch (Exception exception)
			{
				if (this.failureLog.LogOn)
				{
					this.failureLog.Write(String.Format(StringTable.mp(-649236922), context, provider, value, exception));
				}
				return null;
			}
		}
	}
}
