/*
 * Edits one record in a property-grid dialog and offers a cached label lookup. The constructor
 * routes every property change to OnPropertyValueChanged. For one property, that handler runs a
 * stored command when a marked value is emptied. The handler and LookupLabel both reuse the shared
 * IDbCommand, overwriting its text and parameters each time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using BraleNix.Config;
using BraleNix.Utilities.common;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class ConfigDialog : BasePropertyForm
	{
		IContainer components;

		string entryCommandText = StringTable.bdb(-1942090520);

		internal ConfigDialog(IUdFailureLog failureLog, int ownerId, int groupId, int recordId, IDbCommand command, TypeEditorClass typeEditor) : base(failureLog, ownerId, groupId, recordId, command, CDC4Devices.OCX, typeEditor)
		{
			this.OnValueChanged = new Action<PropertySpecDescriptor, object, string>(this.OnPropertyValueChanged);
			this.Text = CultureResources.GetString(StringTable.bdb(-1942090615));
		}

		/// <summary>
		/// Fills cache from one query on the first call, then answers from it. Key -1 marks the
		/// cache as loaded and, like any unknown key, yields an empty string.
		/// </summary>
		internal static string LookupLabel(IDbCommand command, int parentId, int key, Dictionary<int, string> cache)
		{
			if (!cache.ContainsKey(-1))
			{
				string cmdText = StringTable.bdb(-1942090653);
				command.CommandText = cmdText;
				command.Parameters.Clear();
				command.Parameters.Add(BasePropertyForm.CreateParameter(command, StringTable.bdb(-1942090723), DbType.Int32, parentId));
				try
				{
					foreach (object[] array in (List<object[]>)DBMgr.GetArray(command, cmdText))
					{
						// Only two-column rows count, label first and id second; a null id becomes
						// 0.
						if (array.Length == 2)
						{
							string label = (array[0] != null) ? array[0].ToString() : string.Empty;
							int id = (array[1] != null) ? int.Parse(array[1].ToString()) : 0;
							cache.Add(id, label);
						}
					}
				}
				catch (Exception)
				{
				}
				// This is added even after an exception, so a failing query or a duplicate id
				// stops loading at that row, and this cache does not retry.
				cache.Add(-1, string.Empty);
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
			// Setting DialogResult on a modal form closes it, so the record is ensured first.
			this.DialogResult = DialogResult.OK;
		}

		void OnPropertyValueChanged(PropertySpecDescriptor descriptor, object value, string propertyName)
		{
			if (propertyName != StringTable.bdb(-1942090742))
			{
				return;
			}
			// Once the marker is removed, the rest of the property id must parse as an int, or
			// nothing runs; for example, the marker followed by 12 gives entry 12.
			if (descriptor.GetPropId.Contains(StringTable.bdb(-1942089752)) && string.IsNullOrEmpty(value.ToString()))
			{
				string idText = descriptor.GetPropId.Replace(StringTable.bdb(-1942089752), string.Empty);
				int entryId = 0;
				int recordId = 0;
				this.TryGetRecordId(StringTable.bdb(-1942048527), out recordId);
				if (int.TryParse(idText, out entryId))
				{
					this.DbCommand.CommandText = this.entryCommandText;
					this.DbCommand.Parameters.Clear();
					IDbCommandExtensions.AddParameter(this.DbCommand, StringTable.bdb(-1942030582), DbType.Int32).Value = recordId;
					IDbCommandExtensions.AddParameter(this.DbCommand, StringTable.bdb(-1942052955), DbType.Int32).Value = entryId;
					this.DbCommand.ExecuteNonQuery();
				}
			}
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
			this.components = new Container();
			base.AutoScaleMode = AutoScaleMode.Font;
			this.Text = StringTable.bdb(-1942089771);
		}
	}
