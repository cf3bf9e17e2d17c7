/*
 * Specializes the sensor id dialog for DGP sensors by passing ids through DGPSensor's inversion
 * helpers in both directions. The GUI id is formatted from the inverted sensorType field. The
 * database id is the base dialog's id passed through GetInvertedToDB.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using IXRIREL.Config;
using IXRIREL.ConfigurationControl.DGP;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

sealed class DgpSensorForm : SensorIdDialog
{
  System.ComponentModel.IContainer components = null;


  public DgpSensorForm(IUdFailureLog logger,
                       Dictionary<string, int> inDevTypesTranslation,
                       string sqlFormat,
                       IDbCommand dbCmd,
                       TypeMaker tMaker,
                       Action sendProtocolSettings)
    : base(logger, inDevTypesTranslation, sqlFormat, dbCmd, tMaker, sendProtocolSettings)
  {
    InitializeComponent();
  }


  protected override string GetGUISensorID()
  {
    // Without a sensorType value there is nothing to invert, so null is returned; when present,
    // the value must be an int.
    if (mFieldsData["sensorType"] == null) return null;
    return
      string.Format(StringTable.qj(-877434180),
                    DGPSensor.GetInvertedToGUI((int)mFieldsData["sensorType"]));
  }


  protected override int GetDBSensorID()
  {
    // The base class produces the id first, and only then is it inverted for storage.
    return DGPSensor.GetInvertedToDB(base.GetDBSensorID());
  }


  #region Private Methods

  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }


  private void InitializeComponent()
  {
    // 
    // DgpSensorForm
    // 
    this.SuspendLayout();
    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.ClientSize = new System.Drawing.Size(334, 250);
    this.Controls.Add(this.IdLabel);
    this.Controls.Add(this.IdTextBox);
    this.Margin = new System.Windows.Forms.Padding(3);
    this.Name = "DL500OutputContactForm";
    this.Controls.SetChildIndex(this.IdTextBox, 0);
    this.Controls.SetChildIndex(this.IdLabel, 0);
    this.Controls.SetChildIndex(this.Clear, 0);
    this.Controls.SetChildIndex(this.OKBtn, 0);
    this.Controls.SetChildIndex(this.sensorLabel, 0);
    this.Controls.SetChildIndex(this.sensorType, 0);
    this.ResumeLayout(false);
    this.PerformLayout();
  }

  #endregion
}
