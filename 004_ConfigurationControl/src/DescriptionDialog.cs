/*
 * Edits one record in a property-grid dialog and offers a cached lookup that turns rows into
 * descriptive text. LookupDescription fills a caller-owned dictionary once per cache through the
 * shared IDbCommand. SaveChanges ensures the selected record exists before closing with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using BraleNix.Config;
using BraleNix.Utilities.common;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class DescriptionDialog : BasePropertyForm
	{
		IContainer components;

		internal DescriptionDialog(IUdFailureLog failureLog, int ownerId, int groupId, int recordId, IDbCommand command, TypeEditorClass typeEditor) : base(failureLog, ownerId, groupId, recordId, command, CDC4Devices.UTX, typeEditor)
		{
			this.Text = CultureResources.GetString(StringTable.bdb(-1942087593));
		}

		/// <summary>
		/// Each cached text is the enum name of column 0 under the type from typeMaker, then a
		/// separator, then the location formatted from columns 1 to 3. Each text is keyed by column
		/// 4.
		/// </summary>
		internal static string LookupDescription(IDbCommand command, int parentId, int key, TypeMaker typeMaker, Dictionary<int, string> cache)
		{
			if (!cache.ContainsKey(-1))
			{
				StringBuilder stringBuilder = new StringBuilder();
				string cmdText = StringTable.bdb(-1942087632);
				command.CommandText = cmdText;
				command.Parameters.Clear();
				command.Parameters.Add(BasePropertyForm.CreateParameter(command, StringTable.bdb(-1942052316), DbType.Int32, parentId));
				try
				{
					Type defType = typeMaker.GetDefType(StringTable.bdb(-1942086730));
					foreach (object[] array in (List<object[]>)DBMgr.GetArray(command, cmdText))
					{
						if (array.Length != 0)
						{
							int id = Convert.ToInt32(array[4]);
							stringBuilder.Append(Enum.GetName(defType, array[0]));
							stringBuilder.Append(StringTable.bdb(-1942054852) + DeviceDataAccess.FormatLocation(array[1], array[2], array[3]));
							cache.Add(id, stringBuilder.ToString());
							// One builder is reused across rows, so it must be cleared after each
							// entry.
							stringBuilder.Clear();
						}
					}
					// This is added only after every row is cached, so after any exception the
					// marker is absent and the next call runs the query again.
					cache.Add(-1, string.Empty);
				}
				catch (Exception)
				{
				}
			}
			if (cache.ContainsKey(key))
			{
				return cache[key];
			}
			return string.Empty;
		}

		protected override void SaveChanges()
		{
			this.EnsureRecord(this.SelectedKey);
			this.DialogResult = DialogResult.OK;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			this.MainTabs.SuspendLayout();
			this.DetailsTab.SuspendLayout();
			base.SuspendLayout();
			this.ConfirmButton.DialogResult = DialogResult.OK;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(584, 461);
			this.Name = StringTable.bdb(-1942086743);
			this.Text = StringTable.bdb(-1942086743);
			this.MainTabs.ResumeLayout(false);
			this.DetailsTab.ResumeLayout(false);
			base.ResumeLayout(false);
		}
	}
