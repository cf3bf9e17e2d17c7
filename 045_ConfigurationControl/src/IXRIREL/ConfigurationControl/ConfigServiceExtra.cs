/*
 * Implements the panel-specific hooks of the configuration plugin: checks run when a property
 * value changes, generation of user secret codes, extra DGP grids and report rows, cleanup of
 * related items before a delete, choice lists for adding items at a location, and verification of
 * the configuration against database rules. Initialize must run before the other hooks, because it
 * stores the shared database command, panel id, type maker and parsers in fields that most other
 * members read. All database work goes through that one command object, so each call overwrites
 * its text. Checks that reject a value show a message box and return false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using IXRIREL.Config;
using IXRIREL.ConfigurationControl.DGP;
using IXRIREL.Utilities;

using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

using ZalvaRel.Configuration;
using ZalvaRel;
using ZalvaRel.CustomReports;
using ZalvaRel.IoC;

using PropertyBuilder = ZalvaRel.Configuration.PropertyBuilder;

namespace IXRIREL.ConfigurationControl
{
  /// <summary>
  /// Provides panel specific checks and services for the configuration plugin.
  /// </summary>
  public class ConfigServiceExtra: IConfigServiceExtra
  {
    #region inside variables
      /// <summary>
      /// Kept only to build the editor table in Initialize.
      /// </summary>
      private readonly IServiceProvider serviceProvider;
      /// <summary>
      /// Written to only when its LogOn flag is set.
      /// </summary>
      private readonly IUdFailureLog failureLog;
      /// <summary>
      /// Encrypts new secret codes and is passed to the code-uniqueness checks.
      /// </summary>
      private readonly IUdPocketCipher cipher;
      /// <summary>
      /// Shared command set by Initialize; every query in this class reuses it, so its CommandText
      /// and parameters do not survive between calls.
      /// </summary>
      private IDbCommand applicationDbCommand;
      private TypeMaker panelTypeMaker;
      /// <summary>
      /// Panel whose row in OP1201 supplies code length and code id, and whose id filters every
      /// query built here.
      /// </summary>
      private int panelId;
      private XmlPropertyParser propParser; 
      private TypeEditorClass typeEditorsDictionary;
      private XmlLocationParser deviceLocation;
    #endregion

    #region constructors
      public ConfigServiceExtra(IServiceProvider serviceProvider)
      {
          this.serviceProvider = serviceProvider;
          // Both services are resolved once, at construction, so they must already be registered
          // in the provider.
          this.failureLog = serviceProvider.Resolve<IUdFailureLog>();
          this.cipher = serviceProvider.Resolve<IUdPocketCipher>();
      }
    #endregion
      
    #region IConfigServiceExtra members

    /// <summary>
    /// Static name-to-type table of extra editors and converters shared by all instances;
    /// Initialize wraps it in a new TypeEditorClass each time it is called.
    /// </summary>
    static private readonly Dictionary<string, Type> extraeditors = new Dictionary<string, Type>()
                                                        {
                                                           { "EventValueEditor", typeof(EventValueEditor) },
                                                           { "UIDropDownDeviceSelector", typeof(UIDropDownDeviceSelector) },
                                                           { "KeyValueTypeEditor", typeof(KeyValueTypeEditor) },
                                                           { "DeviceCheckedListEditor", typeof(DeviceCheckedListEditor) },
                                                           { "ScheduleEditor", typeof(ScheduleEditor) },
                                                           { "ScheduleValueEditor", typeof(ScheduleValueEditor) },
                                                           { "ValueRangeEditor", typeof(ValueRangeEditor) },
                                                           { "TrackBarTypeEditor", typeof(TrackBarTypeEditor) },
                                                           { "HoursMinutesSecondsConverter", typeof(HoursMinutesSecondsConverter) },
                                                           { "MinuteSecondConverter", typeof(MinuteSecondConverter) },
                                                           { "SecondsConverter", typeof(SecondsConverter) },
                                                           { "MinutesSecondsConverter", typeof(MinutesSecondsConverter) },
                                                           { "IpAddressConverter", typeof(IpAddressConverter) },
                                                           { "IpAddressConverter2", typeof(IpAddressConverter2) },
                                                           { "HoursMinutesConverter", typeof(HoursMinutesConverter) },
                                                           { "HostNameValidator", typeof(HostNameValidator) },
                                                           { "ByteArrayConverter", typeof(ByteArrayConverter) },
                                                           { "UpperCaseConverter", typeof(UpperCaseConverter) },
                                                           { "DefaultTitleDialog", typeof(DefaultTitleDialog) },
                                                           { "DefaultItemProvider", typeof(DefaultItemProvider) },
                                                           { "ItemListProvider", typeof(ItemListProvider) },
                                                           { "DateConverter", typeof(DateConverter) },
                                                           { "DateEditor", typeof(DateEditor) },
                                                           { "CardDataStringConverter", typeof(CardDataStringConverter) }
                                                        };

    /// <summary>
    /// For new user index items a random secret code and the physical device index are stored.
    /// </summary>
    public void AfterDeviceAdded(TTreeDeviceData deviceData, List<int> itemAddedIds, int extraData)
    {
      // Only new A1000UserIndex items get a code; the type name is compared ignoring case.
      if (deviceData.DevType.Equals(ATSDevices.A1000UserIndex.ToString(), StringComparison.CurrentCultureIgnoreCase))
      {
        // One-element key list reused for each item, so every update touches exactly one row.
        List<long> selItemKeyList = new List<long>();
        foreach (int itemId in itemAddedIds)
        {
          selItemKeyList.Clear();
          selItemKeyList.Add(itemId);

          // getNewCode picks a code that the panel does not yet use, so two items added in one
          // call receive different codes as long as the first one is stored before the second is
          // generated.
          string rndCode = this.getNewCode();
          // The code is stored encrypted in the SecretCode field; the plain text is not kept.
          DbCommandExtensions.SetBinaryAndUpdate(this.applicationDbCommand, deviceData.TableName, deviceData.KeyField, selItemKeyList, RefFields.SecretCodeRef, cipher.EncryptData(rndCode));
          // extraData is written unchanged as the physical device index of every added item.
          DbCommandExtensions.UpdateWithValue(this.applicationDbCommand, deviceData.TableName, deviceData.KeyField, selItemKeyList, RefFields.PyshicalDeviceIndexRef, extraData);
        }
      }
    }

    /// <summary>
    /// Must be called before the other hooks; it only stores references and builds the editor
    /// table, and it runs no query itself.
    /// </summary>
    public TypeEditorClass Initialize(IDbCommand dbCommandParam, TypeMaker typeMakerParam, int panelIdParam, XmlPropertyParser propParserParam, XmlLocationParser deviceLocationParam)
    {
      this.applicationDbCommand = dbCommandParam;
      this.panelTypeMaker = typeMakerParam;
      this.panelId = panelIdParam;
      this.propParser = propParserParam;
      this.deviceLocation = deviceLocationParam;
      // A new editor table is created on each call, and the same instance is returned to the host
      // and later handed to the DGP builders.
      this.typeEditorsDictionary = new TypeEditorClass(extraeditors, this.serviceProvider);

      return this.typeEditorsDictionary;
    }

      public IUdCustomReportsProvider GetUserReportProvider(IUdContext context)
      {
          // A new provider is created for every call; nothing is cached.
          return new CustomReportsProvider(context);
      }

    /// <summary>
    /// Returns true to accept the value; newValue is passed by ref because the card-code check may
    /// rewrite it into its stored form.
    /// </summary>
    public bool AfterPropValueChangedExtraCheck(PropertySpecDescriptor propertyDescryptor, ref object newValue, IList<long> selected, string devType)
    {
        ATSDevices itemType;

        try
        {
            // Parsing ignores case, so any casing of an enum name works; a null devType raises
            // ArgumentNullException, which is an ArgumentException and so ends in the same catch.
            itemType = (ATSDevices)Enum.Parse(typeof(ATSDevices), devType, true);
        }
        catch (ArgumentException err)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format("Exception: AfterPropValueChangedExtraCheck: {0} | {1} | {2} | {3} | {4}", propertyDescryptor.Name, newValue, selected, devType, err));
            }

            // An unknown device type rejects the change instead of letting it through.
            return false;
        }

        switch (itemType)
        {
            case ATSDevices.Panel:
                return ProtectButtonFieldPropValueChanged(propertyDescryptor, ref newValue,selected);

            case ATSDevices.A1000UserIndex:
                return CheckCodeFieldPropValueChanged(propertyDescryptor, ref newValue, selected);
        }

        // Every other device type accepts any value without further checks.
        return true;
    }

    /// <summary>
    ///  check unique of special field
    /// </summary>
    private bool ProtectButtonFieldPropValueChanged(PropertySpecDescriptor e, ref object newValue, IList<long> selected)
    {
      // Only the protect-button property is checked; any other property of the panel is accepted
      // at once.
      if (StringComparer.OrdinalIgnoreCase.Equals(e.GetPropId, RefFields.ProtecButtoRef))
      {
        string protectButtonValue = (string)(newValue);

        // Reads the value stored now, before the change, from the panel row.
        string propVal = (string)GetVal(applicationDbCommand, panelId, RefFields.ProtecButtoRef);
        // Treats a value made only of whitespace and commas, including an empty string, as empty.
        Regex regexEmpty = new Regex(@"^(\s*,*)*$", RegexOptions.Multiline);
        bool protectButtonIsEmpty = false;
        // If no protect button is stored yet, the user must confirm before one is set; declining
        // rejects the change.
        if (regexEmpty.IsMatch(propVal))
        {
          DialogResult dr = MessageBox.Show(LocalizedStrings.GetStringResource13(),
                                            LocalizedStrings.GetStringResource2(),
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
          if (dr != DialogResult.Yes)
          {
            return false;
          }
          protectButtonIsEmpty = true;
        }

        // The database check below runs only when the new value is empty; a non-empty new value is
        // accepted after the first question.
        if (regexEmpty.IsMatch(protectButtonValue))
        {
          // The second question is skipped when the user has just confirmed the first, so at most
          // one question is asked.
          if (!protectButtonIsEmpty)
          {
            DialogResult dr = MessageBox.Show(LocalizedStrings.GetStringResource15(),
                                              LocalizedStrings.GetStringResource2(),
                                              MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr != DialogResult.Yes)
            {
              return false;
            }
          }

          // The current protect-output value is read so it can be passed to the query along with
          // the button value.
          string protectOutputValue = (string)GetVal(applicationDbCommand, panelId,
                                                     RefFields.ProtecOutputRef);

          IDbDataParameter protectButtonParam;
          IDbDataParameter panelParam;
          IDbDataParameter protectOutputParam;
          try
          {
            // Parameters left over on the shared command would be sent with this query too, so
            // they are cleared first.
            applicationDbCommand.Parameters.Clear();

            applicationDbCommand.CommandText = RefFields.ClearProtectButton;

            panelParam = applicationDbCommand.CreateParameter();
            panelParam.ParameterName = RefFields.PanelIdRef;
            panelParam.DbType = DbType.Int32;
            panelParam.Value = panelId;

            protectButtonParam = applicationDbCommand.CreateParameter();
            protectButtonParam.ParameterName = RefFields.ProtecButtoRef;
            protectButtonParam.DbType = DbType.String;
            protectButtonParam.Size = 16;
            protectButtonParam.Value = protectButtonValue;

            protectOutputParam = applicationDbCommand.CreateParameter();
            protectOutputParam.ParameterName = RefFields.ProtecOutputRef;
            protectOutputParam.DbType = DbType.String;
            protectOutputParam.Size = 16;
            protectOutputParam.Value = protectOutputValue;

            // If the provider binds parameters by position, this order of Add calls must match the
            // placeholders in ClearProtectButton.
            applicationDbCommand.Parameters.Add(panelParam);
            applicationDbCommand.Parameters.Add(protectButtonParam);
            applicationDbCommand.Parameters.Add(protectOutputParam);

            // The scalar is unboxed straight to int, so the query must return an Int32 count.
            int buttonCount = (int)applicationDbCommand.ExecuteScalar();

            // Any count above zero rejects the change with an error message.
            if (buttonCount > 0)
            {
              MessageBox.Show(LocalizedStrings.GetStringResource14(), 
                              LocalizedStrings.GetStringResource1(),
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
              return false;
            }
          }
          finally
          {
            // Runs even when the query throws, so later users of the shared command start with no
            // parameters.
            applicationDbCommand.Parameters.Clear();
          }
        }
      }   

      return true;
    }

    /// <summary>
    ///  check code uniqueness, reference field is 'SecretCode'
    /// </summary>
    private bool CheckCodeFieldPropValueChanged(PropertySpecDescriptor e, ref object newValue, IList<long> selected)
    {
        // The three checked fields are SecretCode, NumericCode and CardCode; any other property
        // passes.
        if (e.GetPropId.Equals(RefFields.SecretCodeRef, StringComparison.OrdinalIgnoreCase))
        {
            // doing validation only for single selected item
            if (selected.Count > 1)
            {
                // A code must be unique per user, so setting one value on several users at once is
                // refused.
                System.Windows.Forms.MessageBox.Show(null, CultureResources.GetString(ResStrID.strErrOnCardModifyMultiUser), CultureResources.GetString("strErrCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // Both values are unboxed with (int), so the panel row must exist and hold Int32
            // values; GetVal returns null otherwise.
            int codeId = (int)GetVal(this.applicationDbCommand, this.panelId, RefFields.CodeIdRef);
            int codeLen = (int)GetVal(this.applicationDbCommand, this.panelId, RefFields.CodeLenRef);

            // validation of lenght
            if (newValue.ToString().Length != codeLen)
            {
                string errMessage = string.Format(CultureResources.GetString(ResStrID.strErrOnCardWrongUserCodeLength), codeLen);
                System.Windows.Forms.MessageBox.Show(null, errMessage, CultureResources.GetString("strErrCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // validation 
            if (!CipherRecordChecker.IsCodeAvailable(cipher, newValue.ToString(), panelId, codeId, selected[0], applicationDbCommand.Connection))
            {
                System.Windows.Forms.MessageBox.Show(null, CultureResources.GetString(ResStrID.strErrOnCardCodeIsNotUnique), CultureResources.GetString("strErrCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }
        else if (e.GetPropId.Equals(RefFields.NumericCodeRef, StringComparison.OrdinalIgnoreCase))
        {
            // doing validation only for single selected item
            if (selected.Count > 1)
            {
                System.Windows.Forms.MessageBox.Show(null, CultureResources.GetString(ResStrID.strErrOnCardModifyMultiUser), CultureResources.GetString("strErrCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            int codeId = (int)GetVal(this.applicationDbCommand, this.panelId, RefFields.CodeIdRef);
            // The numeric code uses the same length field, CodeLenRef, as the secret code.
            int numCodeLen = (int)GetVal(this.applicationDbCommand, this.panelId, RefFields.CodeLenRef);
            
            // validation of lenght
            if (newValue.ToString().Length != numCodeLen)
            {
                string errMessage = string.Format(CultureResources.GetString(ResStrID.strErrOnCardWrongUserCodeLength), numCodeLen);
                System.Windows.Forms.MessageBox.Show(null, errMessage, CultureResources.GetString("strErrCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            
            // validation 
            if (!CipherRecordChecker.IsCodeUnique(cipher, newValue.ToString(), panelId, codeId, selected[0], applicationDbCommand.Connection))
            {
                System.Windows.Forms.MessageBox.Show(null, CultureResources.GetString(ResStrID.strErrOnCardCodeIsNotUnique), CultureResources.GetString("strErrCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }
        else if (e.GetPropId.Equals(RefFields.CardCodeRef, StringComparison.InvariantCultureIgnoreCase))
        {
            // A null value is treated as an empty string before parsing.
            string data = newValue != null ? newValue.ToString() : string.Empty;

            byte[] cardData = CardDataConverter.Parse(data);
            // All-zero data, including an empty array because TrueForAll is true for no elements,
            // clears the card code; this exit comes before the multi-selection check, so a code
            // can be cleared on several users at once.
            if (Array.TrueForAll(cardData, x => x == 0))
            {
                newValue = string.Empty;
                e.SetValue(null, newValue);
                return true;
            }
            
            // doing validation only for single selected item
            if (selected.Count > 1)
            {
                System.Windows.Forms.MessageBox.Show(null, CultureResources.GetString("SelectOnlyOneItem"), CultureResources.GetString(ResStrID.strErrCaption), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // Format 0 is the form written to the database and searched by CheckCardCode.
            string storageCardData = CardDataConverter.ToString(0, cardData);
            // A match anywhere for this panel refuses the value.
            if (CheckCardCode(storageCardData, this.applicationDbCommand, this.panelId))
            {
                System.Windows.Forms.MessageBox.Show(null, CultureResources.GetString("CardAlreadyUsed"), CultureResources.GetString(ResStrID.strErrCaption), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // The entered text is reformatted into the presentation format; if it differs, the
            // user is shown both forms and the format name, and Cancel rejects the change.
            string presentationCardData = CardDataConverter.ToString(CardDataConverter.PresentationFormat, cardData);
            if (data!=presentationCardData)
            {
                // The format name is looked up from the enum type that the full type maker gives
                // for the card-code-format definition.
                string formatName = Enum.GetName(PanelModelData.GetFullTypeMaker(failureLog).GetDefType(DumpStrings.CardCodeFormat), CardDataConverter.PresentationFormat);
                DialogResult result = MessageBox.Show(string.Format(LocalizedStrings.GetStringResource26(), data, presentationCardData, formatName), LocalizedStrings.GetStringResource12(), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                if (result==System.Windows.Forms.DialogResult.Cancel)
                {
                    return false;
                }
            }

            // On acceptance the caller receives the storage form, not the text the user typed.
            newValue = storageCardData;
        }

        return true;
    }

    /// <summary>
    /// does last check before saving data 
    /// </summary>
    /// <summary>
    /// The advanced mode of a tree node: what it switches is not in the tree (no part holds it),
    /// so the action changes nothing here.
    /// </summary>
    public void AdvancedModeSetter(IDbCommand dbCommand, TTreeDeviceData nodeData, int panelId)
    {
    }

    /// <summary>
    /// Returns null when every rule passes, or the first failure message it meets, so at most one
    /// problem is reported per call.
    /// </summary>
    public string VerifyConfiguration()
    {
      string keyName;

        // Walks every ATSDevices name; names without a key name, without a table or without rules
        // are skipped.
        foreach (string item in Enum.GetNames(typeof(ATSDevices)))
      {  
        keyName = string.Empty;
        keyName = propParser.GetKeyName(item);
        if (keyName == null || keyName.Length == 0)
        {
          continue;
        }

        string tableName = string.Empty;
        int indexField;
        // tableName is overwritten by the out parameter, so its empty start value has no effect.
        propParser.GetDeviceData(item, out tableName, out indexField);

        List<ValidationRule> ruleList = this.propParser.GetDeviceValidationRules(item);
        if (ruleList == null || tableName.Length == 0)
        {
          continue;
        }
            
    	List<object[]> arrRes = new List<object[]>();

        // The panel itself is checked with its own id as the only row instead of querying its
        // table.
        if (item.Equals(ATSDevices.Panel.ToString(), StringComparison.InvariantCultureIgnoreCase))
        {
          // to improve performance
          arrRes.Add(new object[] { panelId });
        }
        else
        {
          // Selects the key column(s) of all rows of this device table that belong to the panel.
          string sqlComm = string.Format("SELECT {0} FROM {1} WHERE {3}= {2}", keyName, tableName, panelId, RefFields.PanelIdRef);
          arrRes = DBMgr.GetArray(this.applicationDbCommand, sqlComm);
        }

        foreach (object[] rawData in arrRes)
        {
            // Only the first column of each row is tested against the rules.
            string message = CheckRules(ruleList, rawData[0]);
          if (message != null)
          {
            if (item.Equals(ATSDevices.Panel.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
              return message;
            }
            else
            {
              // The first Format fills the pattern with the rule message and the postfix; the
              // result is then used as a format string whose argument is the row's second column,
              // so the key name must select at least two columns for non-panel devices.
              return string.Format(
                      string.Format(EditorMessages.VerifyConfigurationMessagePattern, message,
                                    CultureResources.GetString(ResStrID.strVerifyConfigPostfix)),
                      Convert.ToInt32(rawData[1]));
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// create additional controls for special devices e.g DGP1230 fob  
    /// </summary>
    public void ExtraGridsSpecialService(string deviceType, AddPropertyEditorDelegate addPropEditorFun, int deviceId)
    {
      // The three device checks are separate ifs, but each compares against a different type name,
      // so at most one block runs per call.
      if (deviceType.Equals(ATSDevices.DGP1230.ToString(), StringComparison.InvariantCultureIgnoreCase) ||
          deviceType.Equals(ATSDevices.DGP1230f.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
          // DGP1230 and DGP1230f share the DGP1230 layout: a zone grid and then a fob grid, each
          // built from its own query.
          PropertyBuilder zonePropBldrARM = DGPUtils.GetDGPDetailsPropBuilder(failureLog, DGPType.DGP1230, DGPDeviceType.DGPZone, deviceId, applicationDbCommand, propParser, panelTypeMaker, panelId, typeEditorsDictionary).PropBuilder;
          addPropEditorFun.Invoke("pgvInputDGP", zonePropBldrARM, LocalizedStrings.GetStringResource11());

          PropertyBuilder fobPropBldrARM = DGPUtils.GetDGPDetailsPropBuilder(failureLog, DGPType.DGP1230, DGPDeviceType.DGPFob, deviceId, applicationDbCommand, propParser, panelTypeMaker, panelId, typeEditorsDictionary).PropBuilder;
          addPropEditorFun.Invoke("pgvFobDGP", fobPropBldrARM, LocalizedStrings.GetStringResource9());
      }

      if (deviceType.Equals(ATSDevices.DGP1235.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
          // The list built for DGPZone feeds the input grid; the one built for DGPFob feeds the
          // fob grid.
          DGPItemList DGP1235fobItemList = DGPUtils.GetDGPDetailsPropBuilder(failureLog, DGPType.DGP1235, DGPDeviceType.DGPZone, deviceId, applicationDbCommand, propParser, panelTypeMaker, panelId, typeEditorsDictionary);
          addPropEditorFun.Invoke("pgvInputDGP", DGP1235fobItemList.PropBuilder, LocalizedStrings.GetStringResource11());

          DGPItemList DGP1235zoneItemList = DGPUtils.GetDGPDetailsPropBuilder(failureLog, DGPType.DGP1235, DGPDeviceType.DGPFob, deviceId, applicationDbCommand, propParser, panelTypeMaker, panelId, typeEditorsDictionary);
          // The delegate returns the grid it created, so the context menu can be attached to it.
          PropertyGrid grid = addPropEditorFun.Invoke("pgvFobDGP", DGP1235zoneItemList.PropBuilder, LocalizedStrings.GetStringResource9());
          DGP1235zoneItemList.CreateContextMenuForDGP1235(grid);
      }

      if (deviceType.Equals(ATSDevices.DGP1238.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
          DGPItemList DGP1238fobItemList = DGPUtils.GetDGPDetailsPropBuilder(failureLog, DGPType.DGP1238, DGPDeviceType.DGPZone, deviceId, applicationDbCommand, propParser, panelTypeMaker, panelId, typeEditorsDictionary);
          addPropEditorFun.Invoke("pgvInputDGP", DGP1238fobItemList.PropBuilder, CultureResources.GetString(ResStrID.ZoneAddress));

          DGPItemList DGP1238zoneItemList = DGPUtils.GetDGPDetailsPropBuilder(failureLog, DGPType.DGP1238, DGPDeviceType.DGPFob, deviceId, applicationDbCommand, propParser, panelTypeMaker, panelId, typeEditorsDictionary);
          PropertyGrid grid = addPropEditorFun.Invoke("pgvFobDGP", DGP1238zoneItemList.PropBuilder, CultureResources.GetString(ResStrID.FobAddress));
          // DGP1238 reuses the DGP1235 context-menu method on its fob grid; only its grid captions
          // differ.
          DGP1238zoneItemList.CreateContextMenuForDGP1235(grid);

      }
    }  

    public List<ExtraReportDelegate> GetExtraReportsData()
    {
      // The host calls each delegate in turn; each returns null for device types it does not
      // handle.
      return new List<ExtraReportDelegate>
               {
                 this.GetOutputData,
                 this.GetZoneFobData,
               };
    }

    public RelatedItemService BeforeItemDelete(ICollection<int> selectedDevices, TTreeDeviceData slectedEntityNodeData, ATS1000DeviceTreeDef entityTree)
    {
      // Starts as notFound and takes the first other result; once it is deleted it stays deleted.
      RelatedItemService retVal = RelatedItemService.notFound;
      // Shared by ref with every DeleteRelatedItems call, so the user is asked at most once for
      // the whole selection.
      bool deleteConfirmation = true;

      // Each selected index is the position of a DGP or ZXR device and selects one block of
      // related items.
      foreach (int index in selectedDevices)
      {
        if (slectedEntityNodeData.DevType.Equals(ATSDevices.DGP.ToString(), StringComparison.InvariantCultureIgnoreCase))
        {
          // Once retVal is deleted, the confirmation has already been asked and turned off, so no
          // later call can return canceled; the cancel checks matter only while nothing has been
          // deleted yet.
          RelatedItemService temp = DeleteRelatedItems(slectedEntityNodeData, ATSDevices.A1000OutputElement, ELocation.Panel, index, ref deleteConfirmation, entityTree);
          if (retVal == RelatedItemService.notFound)
          {
            retVal = temp;
          }

          // A cancel stops at once, so no later related type or selected device is processed.
          if (retVal == RelatedItemService.canceled)
          {
            return retVal;
          }

          temp = DeleteRelatedItems(slectedEntityNodeData, ATSDevices.A1000Relay, ELocation.Panel, index, ref deleteConfirmation, entityTree);
          if (retVal == RelatedItemService.notFound)
          {
            retVal = temp;
          }

          if (retVal == RelatedItemService.canceled)
          {
            return retVal;
          }

          temp = DeleteRelatedItems(slectedEntityNodeData, ATSDevices.Zone, ELocation.Panel, index, ref deleteConfirmation, entityTree);
          if (retVal == RelatedItemService.notFound)
          {
            retVal = temp;
          }

          if (retVal == RelatedItemService.canceled)
          {
            return retVal;
          }

          temp = DeleteRelatedItems(slectedEntityNodeData, ATSDevices.Fob, ELocation.Panel, index, ref deleteConfirmation, entityTree);
          if (retVal == RelatedItemService.notFound)
          {
            retVal = temp;
          }

          if (retVal == RelatedItemService.canceled)
          {
            return retVal;
          }
        }

        // ZXR devices only own relays, located by Area instead of Panel.
        if (slectedEntityNodeData.DevType.Equals(ATSDevices.ZXR.ToString(), StringComparison.InvariantCultureIgnoreCase))
        {
          RelatedItemService temp = DeleteRelatedItems(slectedEntityNodeData, ATSDevices.A1000Relay, ELocation.Area, index, ref deleteConfirmation, entityTree);
          if (retVal == RelatedItemService.notFound)
          {
            retVal = temp;
          }

          if (retVal == RelatedItemService.canceled)
          {
            return retVal;
          }
        }
      }

      return retVal;
    }

    public Dictionary<string, DeviceLocation> BeforeAddNewAtlocation(TTreeDeviceData slectedEntityNodeData, int panelId, bool getAll, ATS1000DeviceTreeDef entityTree, out GetNewItemNameDelegate getNameFun)
    {
      // The Zone tree node is passed as panelTreeData and the Fob node as areaTreeData; they
      // supply table and field names for the Panel and Area queries.
      Dictionary<string, DeviceLocation> retVal = GetSelecionListForDevices(slectedEntityNodeData, panelId, getAll, entityTree.GetNodeByType(ATSDevices.Zone.ToString()),entityTree.GetNodeByType(ATSDevices.Fob.ToString()));

      // The naming function is returned through the out parameter for the caller to use when it
      // names new items.
      getNameFun = new GetNewItemNameDelegate(GetRangeText2);

      return retVal;
    }

    /// <summary>
    /// forbids deletion of User Index where is equal 1
    /// </summary>
    public bool DeleteForbiden(string deviceType, IEnumerable<DeviceItemData> selectedDevicesData)
    {
      // The type name is compared case-sensitively here, unlike most other checks in this class.
      if (deviceType.Equals(ATSDevices.A1000UserIndex.ToString()))
      {
        foreach (DeviceItemData data in selectedDevicesData)
        {
          // A single index-1 item in the selection is enough to return false.
          if (data.Index == 1)
          {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// This condition is for: if the PreAlarmLevelType = Latching 
    /// then all subordinate outputs need to do the same
    /// </summary>
    public void ExceptionalRules(PropertySpec propSpec, object oldValue, IList<long> keyList)
    {
      try
      {
        // Only the PreAlarmLevelType property triggers this rule; any other property returns at
        // once.
        if (propSpec.Id.Equals(RefFields.PreAlarmLevelType, StringComparison.InvariantCultureIgnoreCase))
        {
          // An empty old value is read as 2, which is above 1, so the latching rule still applies.
          if (oldValue.ToString().Equals(string.Empty))
          {
            oldValue = 2;
          }
          // Runs only when the new value is Latching and the old numeric value is above 1.
          if (Convert.ToInt32(propSpec.Value) == (int)ValueOption.Latching && Convert.ToInt32(oldValue) > 1)
          {
            foreach (long selOutputElementId in keyList)
            {
              // Reads the subordinate output references of each selected output element.
              string sqlSearchSub = string.Format("SELECT OP1222.{0} FROM {1} WHERE OP1222.{2}={3}", RefFields.SubOPRef, DBTableNames.OutputSubordinate, RefFields.OPIndexRef, selOutputElementId);
              ArrayList refList = DBMgr.GetSingleValuesArray(this.applicationDbCommand, sqlSearchSub);
              // Each value is cast to string; any other type throws, which the catch below logs
              // and shows.
              foreach (string itemId in refList)
              {
                // Items matching this pattern are left untouched.
                if (!Regex.IsMatch(itemId, @"^54\d\d\d\d|55\d\d\d\d$"))
                {
                  // The update targets the Output row whose index equals itemId, setting its type
                  // to 2.
                  string sqlCmd = string.Format("UPDATE {2} SET {2}.{3} = 2 WHERE {2}.{4} = {1}", selOutputElementId, itemId, DBTableNames.Output, RefFields.TypeRef, RefFields.OPIndexRef);
                  // Each update runs on its own; an exception partway through leaves the earlier
                  // updates in place.
                  DBMgr.ModifyData(this.applicationDbCommand, sqlCmd);
                }
              }
            }
          }
        }
      }
      catch (Exception err)
      {
        if (failureLog.LogOn)
        {
          failureLog.Write(string.Format("Exception in ExceptionalRules: {0} | {1} | {2} | {3}", propSpec.AllValues, oldValue, keyList, err));
        }
        // The user sees the raw exception text whether or not logging is on.
        MessageBox.Show(err.Message);
      }
    }   

    #endregion

    /// <summary>
    /// Builds a code of exactly codeLen digits that CipherRecordChecker reports as available for
    /// this panel.
    /// </summary>
    private string getNewCode()
    {
      // read panel specifik configuration data
      int codeLen, codeId;

      codeId = (int)GetVal(this.applicationDbCommand, this.panelId, RefFields.CodeIdRef);
      codeLen = (int)GetVal(this.applicationDbCommand, this.panelId, RefFields.CodeLenRef);

      // maxCode is the largest codeLen-digit number, for example "9999" for length 4, and bounds
      // the wrap-around below.
      string maxCode = new string('9', codeLen);
      string minCode = new string('0', codeLen);
      // A random 64-bit number is the starting point of the search.
      ulong rndNum = rand2();
      // The first candidate is "1", then codeLen zeros, then the random number, cut to its last
      // codeLen characters, so the low random digits are kept and padded with zeros.
      string newCode = string.Format("1" + minCode + "{0}", rndNum);
      // The random part always adds at least one digit, so the string is longer than codeLen for
      // any positive length, and the leading "1" is always cut away.
      if (newCode.Length > codeLen)
      {
        char[] buf = new char[codeLen];
        // Keeps the last codeLen characters, for example codeLen 4 with 9876543210 gives
        // "100009876543210" and then "3210".
        newCode.CopyTo(newCode.Length - codeLen, buf, 0, codeLen);
        newCode = new string(buf);
        // rndNum now holds only the kept digits, so the increments below stay within the
        // codeLen-digit range.
        rndNum = Convert.ToUInt64(newCode);
      }

      bool found = false;
      bool exit = false;
      // exit is never set here, so the loop only ends once an available code is found.
      while (!found && !exit)
      {
        // DBNull.Value is passed as the record, since the new item has no code yet.
        if (CipherRecordChecker.IsCodeAvailable(cipher, newCode, panelId, codeId, DBNull.Value, this.applicationDbCommand.Connection))
        {
          found = true;
        }
        else
        {
          // Tries the next number; past maxCode it wraps to 0, for example from 9999 to 0000 with
          // length 4.
          ++rndNum;
          if (rndNum > Convert.ToUInt64(maxCode))
          {
            rndNum = 0;
          }
          newCode = string.Format("1" + minCode + "{0}", rndNum);
          // The zero padding keeps leading zeros, for example 5 with length 4 becomes "0005".
          newCode = newCode.Substring(newCode.Length - codeLen);
        }
      }

      if (found)
      {
        return newCode;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Returns a value drawn from the whole 64-bit range, using the cryptographic generator.
    /// </summary>
    private static ulong rand2()
    {
      byte[] buffer = new byte[8];
      using (RandomNumberGenerator random = RandomNumberGenerator.Create())
      {
        random.GetBytes(buffer);
      }
      // The eight random bytes are read as one unsigned 64-bit number in the platform's byte
      // order.
      return BitConverter.ToUInt64(buffer, 0);
    }

    private List<ReportItem> GetOutputData(string deviceType, int panelId, int deviceId, XmlPropertyParser propParserParam, TypeEditorClass typeEditorParam)
    {
      List<ReportItem> retVal = new List<ReportItem>();

      // For any other device type the method returns null instead of an empty list, which tells
      // the caller this report does not apply.
      if (deviceType.Equals(ATSDevices.DGP1230.ToString(), StringComparison.InvariantCultureIgnoreCase) || 
          deviceType.Equals(ATSDevices.DGP1230f.ToString(), StringComparison.InvariantCultureIgnoreCase) || 
          deviceType.Equals(ATSDevices.DGP1235.ToString(), StringComparison.InvariantCultureIgnoreCase) ||
          deviceType.Equals(ATSDevices.DGP1238.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
          // DGP1235 and DGP1238 are both read with the DGP1235 layout; DGP1230 and DGP1230f use
          // the DGP1230 layout.
          if (deviceType.Equals(ATSDevices.DGP1235.ToString(), StringComparison.InvariantCultureIgnoreCase) || deviceType.Equals(ATSDevices.DGP1238.ToString(), StringComparison.InvariantCultureIgnoreCase))
          {
              PropertyBuilder dgpBuilder = DGPUtils.GetDGPDetailsPropBuilder(failureLog, DGPType.DGP1235, DGPDeviceType.DGPFob, deviceId, applicationDbCommand, propParserParam, panelTypeMaker, panelId, typeEditorParam).PropBuilder;
              // Fills retVal in place with one entry per property of the builder.
              dgpBuilder.GetPropertyValues(retVal);
          }
          else
          {
              PropertyBuilder dgpBuilder = DGPUtils.GetDGPDetailsPropBuilder(failureLog, DGPType.DGP1230, DGPDeviceType.DGPFob, deviceId, applicationDbCommand, propParserParam, panelTypeMaker, panelId, typeEditorParam).PropBuilder;
              dgpBuilder.GetPropertyValues(retVal);
          }
        
        return retVal;
      }

      return null;
    }

    private List<ReportItem> GetZoneFobData(string deviceType, int panelId, int deviceId, XmlPropertyParser propParserParam, TypeEditorClass typeEditorParam)
    {
      List<ReportItem> retVal = new List<ReportItem>();

      // Same device choice as GetOutputData, but reads the DGPZone data instead of DGPFob.
      if (deviceType.Equals(ATSDevices.DGP1230.ToString(), StringComparison.InvariantCultureIgnoreCase) || 
          deviceType.Equals(ATSDevices.DGP1230f.ToString(), StringComparison.InvariantCultureIgnoreCase) ||
          deviceType.Equals(ATSDevices.DGP1235.ToString(), StringComparison.InvariantCultureIgnoreCase) ||
          deviceType.Equals(ATSDevices.DGP1238.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
          if (deviceType.Equals(ATSDevices.DGP1235.ToString(), StringComparison.InvariantCultureIgnoreCase) || deviceType.Equals(ATSDevices.DGP1238.ToString(), StringComparison.InvariantCultureIgnoreCase))
          {
              PropertyBuilder dgpBldr = DGPUtils.GetDGPDetailsPropBuilder(failureLog, DGPType.DGP1235, DGPDeviceType.DGPZone, deviceId, applicationDbCommand, propParserParam, panelTypeMaker, panelId, typeEditorParam).PropBuilder;
              dgpBldr.GetPropertyValues(retVal);
          }
          else
          {
              PropertyBuilder dgpBldr = DGPUtils.GetDGPDetailsPropBuilder(failureLog, DGPType.DGP1230, DGPDeviceType.DGPZone, deviceId, applicationDbCommand, propParserParam, panelTypeMaker, panelId, typeEditorParam).PropBuilder;
              dgpBldr.GetPropertyValues(retVal);
          }
        
        return retVal;
      }

      return null;
    }

    /// <summary>
    /// Returns the first value of the field in the panel's OP1201 row, or null when no row matches;
    /// callers that unbox the result need the row to exist.
    /// </summary>
    private static object GetVal(IDbCommand command, int panelId, string fieldName)
    {
      // fieldName is placed into the SQL text as it is, so it must be a column name.
      string sqlSelectField = string.Format("SELECT {0} FROM OP1201 WHERE OP1201.{1}={2}", fieldName, RefFields.PanelIdRef, panelId);

      ArrayList rslt = DBMgr.GetSingleValuesArray(command, sqlSelectField);
      if (rslt.Count > 0)
      {
        return rslt[0];
      }

      return null;
    }

    private static string NormalizeIPV4Address(string address)
    {
      // A null or empty address gives an empty string.
      if (string.IsNullOrEmpty(address))
      {
        return string.Empty;
      }

      StringBuilder normalized = new StringBuilder();
      foreach (string part in address.Split('.'))
      {
        if (normalized.Length > 0)
        {
          normalized.Append('.');
        }

        byte numValue;
        if (byte.TryParse(part, out numValue))
        {
          normalized.Append(numValue);
        }
        else
        {
          normalized.Append(part);
        }
      }

      return normalized.ToString();
    }

    /// <summary>
    /// Returns true when the card code is already stored for this panel; rows with an empty code
    /// never count.
    /// </summary>
    private static bool CheckCardCode(string code, IDbCommand command, int panelId)
    {
      // Single quotes are doubled so the code can sit inside the quoted SQL literal below.
      string safeCode = code == null ? null : code.Replace("'", "''");
      string sqlCheckCardCode = string.Format("SELECT OP1217.{2} FROM {3} WHERE OP1217.{2} <> '' AND OP1217.{2}='{0}' AND OP1217.{4}={1}", safeCode, panelId, RefFields.CardCodeRef, DBTableNames.KeyPadTagCode, RefFields.PanelIdRef);
      return DBMgr.GetSingleValuesArray(command, sqlCheckCardCode).Count > 0;
    }

    /// <summary>
    /// Returns the localized text of the first rule that matches, which marks a failure, or null
    /// when none matches or there are no rules.
    /// </summary>
    private string CheckRules(List<ValidationRule> lstRule, object par)
    {
      if (lstRule == null)
      {
        return null;
      }

      foreach (ValidationRule rule in lstRule)
      {
          string sqlComm = rule.sql;
          // Gets the number of parameter placeholders in the rule's SQL; each one is filled with
          // the same value.
          int pNum = SqlCommandBuilder.IsStrOfParamType(sqlComm);
          if (pNum != 0)
          {
            object[] parameters = new object[pNum];
            for (int k = 0; k < parameters.Length; k++)
            {
                parameters[k] = par;
            }
            SqlCommandBuilder.SetParams(ref sqlComm,parameters);
          }

        ArrayList ar = DBMgr.GetSingleValuesArray(this.applicationDbCommand, sqlComm);
        switch (rule.relation)
        {
          case CompSign.Equal:
            // A true comparison means the rule is broken: for example, with More and result 0, a
            // query returning two rows gives the message.
            if (ar.Count == rule.result)
            {
              return CultureResources.GetString(rule.text);
            }
            break;
          case CompSign.More:
            if (ar.Count > rule.result)
            {
              return CultureResources.GetString(rule.text);
            }
            break;
          case CompSign.Less:
            if (ar.Count < rule.result)
            {
              return CultureResources.GetString(rule.text);
            }
            break;
          case CompSign.EqStr:
            // Compares only the first returned value with the rule result as text, ignoring case;
            // the query must return at least one row here.
            if (ar[0].ToString().Equals(rule.result.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                return CultureResources.GetString(rule.text);
            }
            break;
          case CompSign.Pred:
            // Each returned value must pass the predicate; the first one that fails yields the
            // message, and an empty result passes.
            foreach (object item in ar)
            {
              if (!CheckPreRule(rule.result).Invoke(item))
              {
                return CultureResources.GetString(rule.text);
              }
            }
            break;
        }
      }

      return null;

    }

    /// <summary>
    /// Only result 0 selects the IPv4 check; any other value, or none, gives a predicate that fails
    /// every value.
    /// </summary>
    private static Predicate<object> CheckPreRule(int? result)
    {
      if (result.HasValue && result.Value == 0)
        return IPAddressCheck;

      return InvalidPred;
    }

    private static bool InvalidPred(object s)
    {
      return false;
    }

    /// <summary>
    /// Passes only for an IPv4 address already written exactly in its canonical form.
    /// </summary>
    private static bool IPAddressCheck(object s)
    {
      var stringValue = s.ToString();

      IPAddress result;
      // Trailing whitespace is trimmed for parsing only.
      if (IPAddress.TryParse(stringValue.TrimEnd(), out result) && result.AddressFamily == AddressFamily.InterNetwork)
      {
        string ipv4canonical = result.ToString();

        return StringComparer.InvariantCultureIgnoreCase.Equals(stringValue, ipv4canonical);
      }
      return false;
    }

    /// <summary>
    /// Builds the choices shown when adding items at a location: each key is a localized label and
    /// each value holds the location and global numbering of one block.
    /// </summary>
    private Dictionary<string, DeviceLocation> GetSelecionListForDevices(TTreeDeviceData treeData, int panelId, bool getAll, TTreeDeviceData panelTreeData, TTreeDeviceData areaTreeData)
    {
      DeviceLocation[] devDataPointer = null;
      int devIndex;
      int itemIndex;
      object tempVal;
      StringBuilder devWhereClause;
      bool notEmpty = false;

      Dictionary<string, DeviceLocation> retVal = new Dictionary<string, DeviceLocation>();

      devDataPointer = null;
      // Each tree type reads the location layout stored under its info name; any other type gets
      // null instead of a list.
      if (treeData.DevType.Equals(ATSDevices.A1000OutputElement.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
        devDataPointer = deviceLocation.Get(ATSDevices.OutputElement.ToString());
      }
      else if (treeData.DevType.Equals(ATSDevices.A1000Relay.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
        devDataPointer = deviceLocation.Get(ATSDevices.Relay.ToString());
      }
      else if (treeData.DevType.Equals(ATSDevices.Zone.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
          devDataPointer = deviceLocation.Get(ATSDevices.ZoneInfo.ToString());
      }
      else if (treeData.DevType.Equals(ATSDevices.Fob.ToString(), StringComparison.InvariantCultureIgnoreCase))
      {
          devDataPointer = deviceLocation.Get(ATSDevices.FobInfo.ToString());
      }
      else
      {
        return null;
      }


      // notEmpty is reset after each added entry, so a flag set for one device number does not
      // carry over to the next.
      notEmpty = false;

      for (devIndex = 0; devIndex < devDataPointer.Length; devIndex++)
      {
        switch (devDataPointer[devIndex].Location)
        {
          case ELocation.GlobalRange:
            {
              DeviceLocation item = new DeviceLocation(ELocation.GlobalRange, 0, devDataPointer[devIndex].ItemsCount, devDataPointer[devIndex].StartGlobalNo, 0);
              // Dictionary.Add throws on a repeated key, so each layout may hold only one
              // GlobalRange entry and one LocalRange entry.
              retVal.Add(CultureResources.GetString("groupedRowSelName"), item);

              break;
            }

          case ELocation.LocalRange:
            {
              DeviceLocation item = new DeviceLocation(ELocation.LocalRange, 0, devDataPointer[devIndex].ItemsCount, devDataPointer[devIndex].StartGlobalNo, 0);
              retVal.Add(CultureResources.GetString("groupedRowSelName1"), item);
              break;
            }

          case ELocation.Panel:
            {

              devWhereClause = new StringBuilder();
              devWhereClause.Append(panelTreeData.PanelField);
              devWhereClause.Append("=");
              devWhereClause.Append(panelId.ToString());

              string strSq = SqlCommandBuilder.BuildSelectSQLCommand(panelTreeData.TableName, panelTreeData.IndexField + "," + panelTreeData.DescrField, devWhereClause.ToString(), panelTreeData.IndexField);
              // Zone and Fob queries also read the type column, so their rows have three values
              // and can be filtered by type.
              if (treeData.DevType.Equals(ATSDevices.Zone.ToString(), StringComparison.InvariantCultureIgnoreCase) ||
                  treeData.DevType.Equals(ATSDevices.Fob.ToString(), StringComparison.InvariantCultureIgnoreCase))
              {
                  string selectFields = string.Format("{0},{1},{2}", panelTreeData.IndexField, panelTreeData.DescrField, RefFields.TypeRef);
                  strSq = SqlCommandBuilder.BuildSelectSQLCommand(panelTreeData.TableName, selectFields, devWhereClause.ToString(), panelTreeData.IndexField);
              }

              List<object[]> rslt = DBMgr.GetArray(this.applicationDbCommand, strSq);

              // Device numbers run from 1 to DeviceNo and are matched against the index column of
              // the rows read.
              for (int pindex = 1; pindex <= devDataPointer[devIndex].DeviceNo; pindex++)
              {
                string strelem = string.Empty;
                foreach (object[] val in rslt)
                {
                  tempVal = val[0];
                  itemIndex = Convert.ToInt32(tempVal, CultureInfo.InvariantCulture);

                  if (pindex == itemIndex)
                  {
                    // Zone rows count only with type 3 or 4, and Fob rows only with type 4; a
                    // skipped row lets a later row with the same index still match.
                    if (val.Length == 3)
                    {
                      int itemType = Convert.ToInt32(val[2]);
                      if (treeData.DevType.Equals(ATSDevices.Zone.ToString(), StringComparison.InvariantCultureIgnoreCase))
                      {
                        if (itemType != 3 && itemType != 4)
                        {
                          continue;
                        }
                      }
                      else if (!treeData.DevType.Equals(ATSDevices.Fob.ToString(), StringComparison.InvariantCultureIgnoreCase) || itemType != 4)
                      {
                        continue;
                      }
                    }

                    notEmpty = true;
                    strelem = val[1].ToString();
                    break;
                  }
                }

                // With getAll an entry is added even when no row matched, and its label then has
                // an empty description.
                if (notEmpty || getAll)
                {
                  // The block's first global number is (pindex - 1) * ItemsCount + StartGlobalNo;
                  // for example, with ItemsCount 8 and StartGlobalNo 17, device 3 starts at 33.
                  DeviceLocation item = new DeviceLocation(ELocation.Panel, pindex, devDataPointer[devIndex].ItemsCount, ((pindex - 1) * devDataPointer[devIndex].ItemsCount + devDataPointer[devIndex].StartGlobalNo), (int)devDataPointer[devIndex].SecondGlobalNo);
                  string key = string.Format(CultureResources.GetString("groupedRowSelName2"), pindex, strelem);

                  retVal.Add(key, item);
                  notEmpty = false;
                }
              }
              break;
            }

          case ELocation.Area:
            {
              devWhereClause = new StringBuilder();
              devWhereClause.Append(areaTreeData.PanelField);
              devWhereClause.Append("=");
              devWhereClause.Append(panelId.ToString());

              string strSq = SqlCommandBuilder.BuildSelectSQLCommand(areaTreeData.TableName, areaTreeData.IndexField + "," + areaTreeData.DescrField, devWhereClause.ToString(), areaTreeData.IndexField);
              List<object[]> rslt = DBMgr.GetArray(this.applicationDbCommand, strSq);

              {
                // Same matching as the Panel case but without a type filter, and the second global
                // number is 0.
                for (int pindex = 1; pindex <= devDataPointer[devIndex].DeviceNo; pindex++)
                {
                  string strelem = string.Empty;
                  foreach (object[] val in rslt)
                  {
                    tempVal = val[0];
                    itemIndex = Convert.ToInt32(tempVal, CultureInfo.InvariantCulture);

                    if (pindex == itemIndex)
                    {
                      notEmpty = true;
                      strelem = val[1].ToString();
                      break;
                    }
                  }

                  if (notEmpty || getAll)
                  {
                    DeviceLocation item = new DeviceLocation(ELocation.Area, pindex, devDataPointer[devIndex].ItemsCount, devDataPointer[devIndex].StartGlobalNo + (pindex - 1) * devDataPointer[devIndex].ItemsCount, 0);
                    string key = string.Format(CultureResources.GetString("groupedRowSelName4"), pindex, strelem);
                    retVal.Add(key, item);

                    notEmpty = false;
                  }
                }
              }
              break;
            }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Numbers an item: GlobalRange gives the index itself, LocalRange gives ItemsCount + index,
    /// and any other location gives (DeviceNo - 1) * ItemsCount + index + base.
    /// </summary>
    private static string GetRangeText(DeviceLocation data, int index, string deviceType)
    {
      string retVal = null;

      int baseNumber = 16;

      // The base jumps from 16 to 240 above index 16; for example, with DeviceNo 2 and ItemsCount
      // 8, index 3 gives 27 and index 17 gives 265.
      if (index > 16)
      {
        baseNumber = 240;
      }

      if (data.Location == ELocation.GlobalRange)
      {
        retVal = string.Format("{0}", index);
      }
      else if (data.Location == ELocation.LocalRange)
      {
        retVal = string.Format("{0}", (data.ItemsCount + index));
      }
      else
      {
        retVal = string.Format("{0}", ((data.DeviceNo - 1) * data.ItemsCount + index + baseNumber));
      }

      return retVal;
    }

    private static string GetRangeText2(DeviceLocation data, int index, string deviceType)
    {
      string retVal = null;
      int baseNumber = 16;

      // Output elements and fobs get a plain number, computed as in GetRangeText; the type names
      // are compared case-sensitively.
      if (deviceType.Equals(ATSDevices.A1000OutputElement.ToString()) || deviceType.Equals(ATSDevices.Fob.ToString()))
      {
        if (index > 16)
        {
          baseNumber = 240;
        }

        if (data.Location == ELocation.GlobalRange)
        {
          retVal = string.Format("{0}", index);
        }
        else if (data.Location == ELocation.LocalRange)
        {
          retVal = string.Format("{0}", (data.ItemsCount + index));
        }
        else
        {
          retVal = string.Format("{0}", ((data.DeviceNo - 1) * data.ItemsCount + index + baseNumber));
        }
      }
      else
      {
        // Other types get a text label instead; a location matched by none of the branches leaves
        // the result null.
        if (data.Location == ELocation.GlobalRange)
        {
          retVal = string.Format("Output OP No.:{0}", index);
        }
        if (data.Location == ELocation.LocalRange)
        {
          if (deviceType.Equals(ATSDevices.A1000OutputElement.ToString(), StringComparison.CurrentCultureIgnoreCase))
          {
            retVal = string.Format("OP No.:{0}", index);
          }
          else if (deviceType.Equals(ATSDevices.A1000Relay.ToString(), StringComparison.CurrentCultureIgnoreCase))
          {
            retVal = string.Format("Sub OP No.:{0}", index);
          }
        }
        else if (data.Location == ELocation.Panel)
        {
          retVal = string.Format("Panel {0} - OP No.: {1}", data.DeviceNo, index);
        }
        else if (data.Location == ELocation.Area)
        {
          retVal = string.Format("Area {0} - OP No.: {1}", data.DeviceNo, index);
        }
      }
      return retVal;
    }

    /// <summary>
    /// Deletes the items of relatedType that belong to block uiIndex of the parent device, asking
    /// first if deleteConfirmation is still true.
    /// </summary>
    private RelatedItemService DeleteRelatedItems(TTreeDeviceData uiData, ATSDevices relatedType, ELocation relatedLoc, int uiIndex, ref bool deleteConfirmation, ATS1000DeviceTreeDef entityTree)
    {
      StringBuilder exeptionalWhere;
      TTreeDeviceData itemData;
      string sqlDelete;
      int minIndex, maxIndex, minIndexSecond;
      List<object[]> idList;
      string idRange;
      DeviceLocation locData;

      if (!this.GetLocation(relatedType, relatedLoc, out locData))
      {
        return RelatedItemService.notFound;
      }

      // For example, with StartGlobalNo 17, ItemsCount 16 and uiIndex 3, the range is 49 to 64.
      minIndex = locData.StartGlobalNo + locData.ItemsCount * (uiIndex - 1);
      maxIndex = minIndex + locData.ItemsCount - 1;
      minIndexSecond = 0;
      // A second range is added only when the layout has a second start number; otherwise 0 is
      // passed.
      if (locData.SecondGlobalNo > 0)
        minIndexSecond = locData.SecondGlobalNo + locData.ItemsCount * (uiIndex - 1);

      itemData = entityTree.GetNodeByType(relatedType.ToString());

      if (itemData == null)
      {
        return RelatedItemService.notFound;
      }

      exeptionalWhere = new StringBuilder();

      // The range condition is built on the parent node's index field name, and the panel
      // condition on the related node's panel field.
      idRange = SqlCommandBuilder.BuildINConditions(uiData.IndexField, minIndex, maxIndex, minIndexSecond);

      exeptionalWhere.Append(itemData.PanelField);
      exeptionalWhere.Append("=");
      exeptionalWhere.Append(panelId);
      exeptionalWhere.Append(" AND ");
      exeptionalWhere.Append(idRange);

      sqlDelete = SqlCommandBuilder.BuildSelectSQLCommand(itemData.TableName, itemData.IndexField, exeptionalWhere.ToString(), itemData.IndexField);
      // The ids are read first so each one can also be removed through DeleteDeviceEntry after the
      // row delete.
      idList = DBMgr.GetArray(this.applicationDbCommand, sqlDelete);

      if (idList.Count > 0)
      {
        if (deleteConfirmation)
        {
          // The flag is cleared before the dialog is shown, so later calls do not ask again
          // whichever button is pressed.
          deleteConfirmation = false;
          if ((MessageBox.Show(null, CultureResources.GetString("DeleteConfirmation"),
                               CultureResources.GetString("DeleteConfirmationCaption"),
                               MessageBoxButtons.OKCancel, MessageBoxIcon.Warning,
                               MessageBoxDefaultButton.Button1, 0)) == DialogResult.Cancel)
          {
            return RelatedItemService.canceled;
          }
        }

        // The delete uses the same where clause as the select, so it removes the rows listed in
        // idList.
        sqlDelete = SqlCommandBuilder.BuildDeleteSQLCommand(itemData.TableName, exeptionalWhere.ToString());
        DBMgr.ModifyData(this.applicationDbCommand, sqlDelete);

        foreach (object[] val in idList)
        {
          // Each id is unboxed with (int), so the index column must return Int32 values.
          PanelDeviceSql.DeleteDeviceEntry(panelId, relatedType.ToString(), (int)val[0], this.applicationDbCommand);
        }

        return RelatedItemService.deleted;
      }
      else
      {
        return RelatedItemService.notFound;
      }
    }

    /// <summary>
    /// Maps the tree type to the name of its location layout and returns the first entry with the
    /// wanted location.
    /// </summary>
    private bool GetLocation(ATSDevices dev, ELocation devLoc, out DeviceLocation data)
    {
      string devName;

      switch (dev)
      {
        case ATSDevices.A1000OutputElement:
          devName = ATSDevices.OutputElement.ToString();
          break;
        case ATSDevices.A1000Relay:
          devName = ATSDevices.Relay.ToString();
          break;
        case ATSDevices.Zone:
          devName = ATSDevices.ZoneInfo.ToString();
          break;
        case ATSDevices.Fob:
          devName = ATSDevices.FobInfo.ToString();
          break;
        // Any other device type leaves the name null.
        default:
          devName = null;
          break;
      }

      DeviceLocation[] locArray = this.deviceLocation.Get(devName);

      if (locArray != null)
      {
        foreach (DeviceLocation item in locArray)
        {
          if (item.Location == devLoc)
          {
            data = item;
            return true;
          }
        }
      }

      // When nothing matches, the out value is a zeroed location and the result is false, which
      // callers treat as nothing to delete.
      data = new DeviceLocation(devLoc, 0, 0, 0, 0);
      return false;
    }

  }

}
