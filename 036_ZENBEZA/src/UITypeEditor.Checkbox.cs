/*
 * Supplies a property-grid drop-down for choosing which of sixteen numbered devices are marked in
 * KEYVALUES rows. EditValue lists the devices known for the property's panel in a checked list and
 * ticks those that LoadSelectedIndexes reads. After the drop-down closes, it writes the ticked set
 * back with SaveSelectedIndexes to every row named by the property's key list. Both queries bind
 * those row keys through BuildParameterList, and ToDisplayValue turns a row of sixteen flag and
 * name pairs into one summary string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Represents the display of the editor for checkboxes.
/// </summary>
#pragma warning disable SA1649 // FileNameMustMatchTypeName
internal sealed partial class DeviceSelectorEditor : UITypeEditorDisplay
#pragma warning restore SA1649 // FileNameMustMatchTypeName
{
  /// <summary>
  /// Initializes a new instance of the <see cref="DeviceSelectorEditor"/> class.
  /// </summary>
  public DeviceSelectorEditor()
  {
  }

  /// <inheritdoc/>
  public override bool GetPaintValueSupported(ITypeDescriptorContext e)
  {
    return false;
  }

  /// <inheritdoc/>
  public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext e)
  {
    // Without a context there is no instance to edit, so no editing is offered.
    if (e == null)
    {
      return UITypeEditorEditStyle.None;
    }

    return UITypeEditorEditStyle.DropDown;
  }

  /// <inheritdoc/>
  public override bool IsDropDownResizable => true;

  /// <inheritdoc/>
  [RefreshProperties(RefreshProperties.All)]
  public override object EditValue(ITypeDescriptorContext e, IServiceProvider s, object value)
  {
    // When the host offers no editor service, nothing is shown and the value is returned
    // unchanged.
    IWindowsFormsEditorService service = (IWindowsFormsEditorService)s.GetService(typeof(IWindowsFormsEditorService));
    if (service != null)
    {
      // The edited instance must be a PropBag, which supplies the connection, the panel ID and the
      // KEYVALUES keys.
      var property = (PropBag)e.Instance;

      bool selectionChanged = false;
      CheckedListBox checkedListBox = new CheckedListBox()
      {
        CheckOnClick = true,
      };
      // Any selection change counts as an edit, even if the checked set ends up equal to the
      // loaded one, and with no change nothing is saved.
      checkedListBox.SelectedValueChanged += (sender, args) =>
      {
        selectionChanged = true;
      };
      IList<long> keyValuesList = property.AdditionlData.keyValuesList;
      var knownDevices = this.GetDevices(property.DBCommand.Connection, property.PanelID).ToList();
      // The ticked set is read from all keyed rows together and is empty unless those rows agree.
      var draggedDevices = new System.Collections.Generic.HashSet<int>(this.LoadSelectedIndexes(property.DBCommand.Connection, keyValuesList));
      foreach (var data in knownDevices)
      {
        int i = checkedListBox.Items.Add(data);
        if (draggedDevices.Contains(data.Index))
        {
          checkedListBox.SetItemCheckState(i, CheckState.Checked);
        }
      }

      // DropDownControl returns only when the drop-down closes, so the checked items read below
      // are final.
      service.DropDownControl(checkedListBox);
      if (selectionChanged)
      {
        var result = new System.Collections.Generic.HashSet<int>();

        foreach (UIDeviceData item in checkedListBox.CheckedItems)
        {
          result.Add(item.Index);
        }

        this.SaveSelectedIndexes(property.DBCommand.Connection, keyValuesList, result);
        // After a save the returned value is true, while an unchanged selection returns the
        // incoming value.
        value = true;
      }
    }

    return value;
  }

  private static string FormatDeviceLabel(int i)
  {
    return CultureResources.Format(
      "PropertyEditor_Default_Device_Name",
      i);
  }

  /// <inheritdoc/>
  public override object ToDisplayValue(List<object[]> e, TypeMaker s)
  {
    List<string> stringList = new List<string>();
    // Row e[0] holds sixteen pairs of a used flag and a name. For device i the flag is at (i - 1)
    // * 2 and the name follows it, e.g. device 3 reads columns 4 and 5.
    for (int i = 1; i <= 16; ++i)
    {
      int elapsedOrdinal = (i - 1) * 2;
      int nameOrdinal = ((i - 1) * 2) + 1;
      bool isUsed = (bool)e[0][elapsedOrdinal];
      string name = e[0][nameOrdinal].ToString();
      // Blank names fall back to the localized default label numbered i.
      if (string.IsNullOrWhiteSpace(name))
      {
        name = FormatDeviceLabel(i);
      }

      if (isUsed)
      {
        stringList.Add(new UIDeviceData(i, i, name).ToString());
      }
    }

    // Only used devices appear, joined by the current culture's list separator and a space.
    return string.Join(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ", stringList);
  }

  private static string BuildParameterList(IDbCommand command, IEnumerable<long> keyList)
  {
    List<string> workingList = new List<string>();
    foreach (long id in keyList)
    {
      // Names follow the count added so far, e.g. keys 7 and 9 become @k0 and @k1 and the method
      // returns "@k0,@k1", with each value bound as Int32.
      string myNameID = string.Format("@k{0}", workingList.Count);

      workingList.Add(myNameID);

      command.AddParameter(myNameID, DbType.Int32).Value = id;
    }

    return string.Join(",", workingList);
  }

  private void SaveSelectedIndexes(IDbConnection connection, IEnumerable<long> keyValuesList, IEnumerable<int> devices)
  {
    using (IDbCommand command = connection.CreateCommand())
    {
      // The key parameters are added to this same command first, so the @k names in the IN list
      // sit alongside the @p flags added below.
      string idList = BuildParameterList(command, keyValuesList);
      command.CommandText = "UPDATE KEYVALUES SET " +
        "ISDEVICE1=@p1 , NAME1=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 1) , " +
        "ISDEVICE2=@p2 , NAME2=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 2) , " +
        "ISDEVICE3=@p3 , NAME3=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 3) , " +
        "ISDEVICE4=@p4 , NAME4=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 4) , " +
        "ISDEVICE5=@p5 , NAME5=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 5) , " +
        "ISDEVICE6=@p6 , NAME6=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 6) , " +
        "ISDEVICE7=@p7 , NAME7=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 7) , " +
        "ISDEVICE8=@p8 , NAME8=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 8) , " +
        "ISDEVICE9=@p9 , NAME9=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 9) , " +
        "ISDEVICE10=@p10 , NAME10=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 10) , " +
        "ISDEVICE11=@p11 , NAME11=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 11) , " +
        "ISDEVICE12=@p12 , NAME12=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 12) , " +
        "ISDEVICE13=@p13 , NAME13=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 13) , " +
        "ISDEVICE14=@p14 , NAME14=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 14) , " +
        "ISDEVICE15=@p15 , NAME15=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 15) , " +
        "ISDEVICE16=@p16 , NAME16=(SELECT NAME FROM DRAGDEVICE WHERE DRAGDEVICE.ID = 16) " +
        "WHERE AUTOID IN (" + idList + ")";
      // Each @pN is true when device N was ticked, and NAMEN takes the name of device N from
      // DRAGDEVICE.
      for (int i = 1; i <= 16; ++i)
      {
        string idName = string.Format("@p{0}", i);
        command.AddParameter(idName, DbType.Boolean).Value = devices.Contains(i);
      }

      command.ExecuteNonQuery();
    }
  }

  private IEnumerable<int> LoadSelectedIndexes(IDbConnection connection, IEnumerable<long> keyValuesList)
  {
    using (IDbCommand command = connection.CreateCommand())
    {
      string idList = BuildParameterList(command, keyValuesList);
      command.CommandText = "SELECT ISDEVICE1,ISDEVICE2,ISDEVICE3,ISDEVICE4,ISDEVICE5,ISDEVICE6,ISDEVICE7,ISDEVICE8,ISDEVICE9,ISDEVICE10,ISDEVICE11,ISDEVICE12,ISDEVICE13,ISDEVICE14,ISDEVICE15,ISDEVICE16 FROM KEYVALUES WHERE AUTOID IN (" + idList + ")";
      using (IDataReader reader = command.ExecuteReader())
      {
        // Slot 0 stays unused so that ordinals[i] belongs to ISDEVICEi.
        int[] ordinals = new int[17];
        for (int i = 1; i <= 16; ++i)
        {
          ordinals[i] = reader.GetOrdinal(string.Format("ISDEVICE{0}", i));
        }

        // No matching row means nothing is ticked.
        if (!reader.Read())
        {
          return Enumerable.Empty<int>();
        }

        System.Collections.Generic.HashSet<int> devicesInProp = new System.Collections.Generic.HashSet<int>();
        for (int i = 1; i <= 16; ++i)
        {
          if (reader.GetBoolean(ordinals[i]))
          {
            devicesInProp.Add(i);
          }
        }

        // Every further row must carry exactly the first row's flags. Rows {1, 3} and {1, 3} give
        // {1, 3}, while {1, 3} and {1} give an empty set, and when the first row has no flags the
        // later rows are not read.
        if (devicesInProp.Any())
        {
          while (reader.Read())
          {
            var devicesInRead = new System.Collections.Generic.HashSet<int>();
            for (int i = 1; i <= 16; ++i)
            {
              if (reader.GetBoolean(ordinals[i]))
              {
                devicesInRead.Add(i);
              }
            }

            if (!devicesInProp.SetEquals(devicesInRead))
            {
              return Enumerable.Empty<int>();
            }
          }
        }

        return devicesInProp;
      }
    }
  }

  /// <summary>
  /// Gets all the devices that might be of interest.
  /// </summary>
  /// <param name="connection">Connection to the database.</param>
  /// <param name="panelID">Device for which the devices are all devices for the panel of the device.</param>
  /// <returns>All device names.</returns>
  private IEnumerable<UIDeviceData> GetDevices(IDbConnection connection, int panelID)
  {
    // The sequence is enumerated once, by ToList in EditValue.
    return new PossibleDevices(connection, panelID);
  }
}
