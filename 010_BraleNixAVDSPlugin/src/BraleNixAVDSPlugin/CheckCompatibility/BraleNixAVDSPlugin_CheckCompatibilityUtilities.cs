using System;
using System.Linq;
using ZalvaRel.Configuration;

namespace BraleNixAVDSPlugin.CheckCompatibility
{
  /// <summary>
  /// Base class for items to check compatibility.
  /// </summary>
  public abstract class BaseItemToCheckCompatibility
  {
    /// <summary>
    /// For check compatibility tab Group in File (AC_File, CoreSys...), or the subsystem group ID followed by the printer device ID (SPxx.DEVY...).
    /// </summary>
    public string Group { get; set; }

    /// <summary>
    /// For check compatibility Database to check the table to query.
    /// </summary>
    public string Table { get; set; }

    /// <summary>
    /// For check compatibility Database to check, additiona condition to filter a column in the row to get (in where clause).
    /// </summary>
    public string AdditionalWhere { get; set; }

    /// <summary>
    /// For check compatibility Database to check the column name containing the ID being checked (AreaId, DeviceId,...).
    /// </summary>
    public string InstanceNameCol { get; set; }

    /// <summary>
    /// For check compatibility Database to check the column name containing the setting (Property) to check.
    /// </summary>
    public string ColumnName { get; set; }

    /// <summary>
    /// Used to display ResourceFriendlyName.
    /// </summary>
    public string ResourceFriendlyName { get; set; }

    /// <summary>
    /// Used to set Result.Text to Error when result is not success, otherwise Result.Text is set Warning.
    /// </summary>
    public bool IsError { get; set; }

    /// <summary>
    /// When the check is done, it must be set to true.
    /// </summary>
    public bool ResultVerified { get; set; }

    /// <summary>
    /// Expected value description, set by Validate.
    /// </summary>
    public string ResultExpectedInfo { get; set; }

    /// <summary>
    /// True when the property has the right/expected value, false otherwise (probably showing a warning or an error.
    /// </summary>
    public bool ResultOk { get; set; }

    /// <summary>
    /// State of the check result (Ok, Warning or Error).
    /// </summary>
    public State ResultText { get; set; }

    /// <summary>
    /// Used to display Actual (model display).
    /// </summary>
    public string ResultActualVal { get; set; }

    /// <summary>
    /// Additional values to be appended to the Actual value.
    /// </summary>
    public string AdditionalRecordInfo { get; set; }

    /// <summary>
    /// Possible states.
    /// </summary>
    public enum State
    {
      /// <summary>
      /// Values rise with severity.
      /// </summary>
      Ok      = 0,
      Warning = 1,
      Error   = 2,

      // The check items' name for Error (a failed check that is an error, not a warning).
      Ko      = Error
    }

    /// <summary>
    /// Used in the GUI to print desired value when dictionary is used.
    /// </summary>
    public bool PrintValuesUsingDictionary { get; set; }

    /// <summary>
    /// To indicate that the expected value (for a range check) has multiple comma separated values.
    /// </summary>
    public bool ExpectedValueAsArray { get; set; }

    /// <summary>
    /// To Validate and display result e.g. informational/error/warning.
    /// </summary>
    /// <param name="actual">Actual value to check.</param>
    public virtual void Validate(object actual)
    {
      // Every subclass must override this method, because the base version always throws.
      throw new NotImplementedException("BaseItemToCheckCompatibility.Validate must be overloaded by descendant classes");
    }
  }

  /// <summary>
  /// Class used to compare a manually set value (e.g. File settings).
  /// </summary>
  public class ManualItemToCheckCompatibility : BaseItemToCheckCompatibility
  {
    private readonly TypeMaker _fullTypeMaker;

    /// <summary>
    /// Sets up the item to check compatibility (used for File Settings validation).
    /// </summary>
    /// <param name="fullTypeMaker">Used to get the dictionary type.</param>
    /// <param name="group">e.g. File AC_File.</param>
    /// <param name="resourceFriendlyName">Actual key in resource file for friendly name.</param>
    /// <param name="expectedVal">e.g. from database.</param>
    /// <param name="actualVal">The comma separated values from the remote PC for same.</param>
    /// <param name="valuesDictionary">Used to determine which dictionary to use (e.g. for display purposes).</param>
    /// <param name="isError">False when warning on difference, True when error.</param>
    public ManualItemToCheckCompatibility(TypeMaker fullTypeMaker, string group, string resourceFriendlyName, string expectedVal, string actualVal, string valuesDictionary, bool isError)
    {
      _fullTypeMaker = fullTypeMaker;
      Group = group;
      ResourceFriendlyName = resourceFriendlyName;
      ExpectedVal = expectedVal;
      ValuesDictionary = valuesDictionary;
      IsError = isError;
      // Validate may later replace this raw value with a dictionary name.
      ResultActualVal = actualVal;
    }

    /// <summary>
    /// Expected value (e.g from the database).
    /// </summary>
    public string ExpectedVal { get; set; }

    /// <summary>
    /// To use for display purposes.
    /// </summary>
    public string ValuesDictionary { get; set; }

    /// <summary>
    /// To validate the comparison based on equality.
    /// </summary>
    /// <param name="actual">Not used; the actual value given at construction is compared.</param>
    public override void Validate(object actual)
    {
      ResultVerified = true;
      // A null expected value compares as empty, so null and "" behave the same.
      var expectedDPValsFinalVal = ExpectedVal ?? string.Empty; //We use this for comparison.
      if (string.IsNullOrEmpty(ResultActualVal))
      {
        // A null actual value is normalized here, so it matches a null or empty expected value.
        ResultActualVal = string.Empty;
      }
      // This is an ordinal, case-sensitive match on the raw strings, so "1" and "01" differ. It
      // runs before any dictionary translation, so the names never affect ResultOk.
      ResultOk = ResultActualVal == expectedDPValsFinalVal;
      ResultExpectedInfo = expectedDPValsFinalVal;
      ResultText = State.Ok;
      if (!ResultOk)
      {
        // A mismatch becomes an Error only when IsError is set; otherwise it is a Warning.
        ResultText = IsError ? State.Error : State.Warning;
      }
      // Translation needs both a dictionary name and a non-empty actual value. With an empty
      // actual value, the expected value also stays untranslated.
      if (!(string.IsNullOrEmpty(ValuesDictionary)) && !(string.IsNullOrEmpty(ResultActualVal)))
      {
        PrintValuesUsingDictionary = true;
        //We need to load the dictionary to get the name(s) for the values.
        var propType = _fullTypeMaker.GetDefType(ValuesDictionary);
        // This cast works only for enums whose underlying type is int; other underlying types
        // throw InvalidCastException. A type that is not an enum makes GetValues throw
        // ArgumentException.
        int[] enumVals = (int[])Enum.GetValues(propType);
        // GetNames and GetValues use the same value order, so one index pairs a name with its
        // value.
        string[] enumNames = Enum.GetNames(propType);
        int index;
        //We use the dictionay to get the strings for the expected value.
        if (!(string.IsNullOrEmpty(ExpectedVal)))
        {
          var expected = 0;
          if (int.TryParse(ExpectedVal, out expected))
          {
            // IndexOf returns the first match. Unparsed or unknown numbers keep the raw string.
            // Example: expected "2" with an enum {A=0, B=2} shows "B".
            index = Array.IndexOf(enumVals, expected);
            if (index >= 0)
            {
              ResultExpectedInfo = enumNames[index];
            }
          }
        }
        //We use the dictionay to get the strings for the actual value.
        if (!(string.IsNullOrEmpty(ResultActualVal)))
        {
          var actual1 = 0;
          if (int.TryParse(ResultActualVal, out actual1))
          {
            index = Array.IndexOf(enumVals, actual1);
            if (index >= 0)
            {
              // After this, ResultActualVal holds a name, so running Validate again can compare
              // the name against the numeric expected value and report a mismatch.
              ResultActualVal = enumNames[index];
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Used to check the settings (a range of values) for one DeviceId, or a subsystem etc.
  /// </summary>
  public class RangeItemToCheckCompatibility : BaseItemToCheckCompatibility
  {
    /// <summary>
    /// Expected value e.g. from database. Uded in validation and to display expected value.
    /// </summary>
    public int ExpectedMin { get; set; }

    /// <summary>
    /// Expected value e.g. from database. Uded in validation and to display expected value.
    /// </summary>
    public int ExpectedMax { get; set; }

    /// <summary>
    /// Creates a new instance of check item.
    /// </summary>
    /// <param name="group">For check compatibility tab Group in File (AC_File, CoreSys...), or the subsystem group ID followed by the printer device ID (SPxx.DEVY...).</param>
    /// <param name="table">For check compatibility Database to check the table to query.</param>
    /// <param name="instanceNameCol">For check compatibility Database to check the column name containing the ID being checked (AreaId, DeviceId,...).</param>
    /// <param name="columnName">For check compatibility Database to check the column name containing the setting (Property) to check.</param>
    /// <param name="resourceFriendlyName">Actual key in resource file for friendly name.</param>
    /// <param name="expectedMin">To check minimum of range when comparing.</param>
    /// <param name="expectedMax">To check maximum of range when comparing.</param>
    /// <param name="isError">False when warning on difference, True when error.</param>
    /// <param name="additionalWhere">For additional verification (e.g. when pulling data).</param>
    public RangeItemToCheckCompatibility(string group, string table, string instanceNameCol, string columnName, string resourceFriendlyName, int expectedMin, int expectedMax, bool isError, string additionalWhere="")
    {
      Group = group;
      Table = table;
      InstanceNameCol = instanceNameCol;
      ColumnName = columnName;
      ResourceFriendlyName = resourceFriendlyName;
      ExpectedMin = expectedMin;
      ExpectedMax = expectedMax;
      IsError = isError;
      // The default "" means no extra filter.
      AdditionalWhere = additionalWhere;
    }

    /// <summary>
    /// Validates a property value.
    /// </summary>
    /// <param name="actual">Actual value on remote machine (used to compare against database value).</param>
    public override void Validate(object actual)
    {
      // -1 stays for null or any other boxed type, such as byte, uint or string. It then passes
      // only when ExpectedMin is -1 or less.
      int remote = -1;
      // The `is` tests need the exact boxed type, so a boxed byte or uint does not match here.
      if (actual is System.Int16) //Database value may be 0,1 or 2 (we treat as numeric).
      {
        remote = (short)actual;
      }
      else if (actual is System.Int32)
      {
        remote = (int)actual;
      }
      else if (actual is System.Int64)
      {
        // In an unchecked context, values outside the int range are truncated, e.g. 4294967297
        // becomes 1.
        remote = (int)(long)actual;
      }
      ResultVerified = true;
      // For example, min 0 and max 2 shows "0 - 2".
      ResultExpectedInfo = string.Format("{0} - {1}", ExpectedMin, ExpectedMax);
      // This shows the raw value rather than the -1 fallback; null shows as empty.
      ResultActualVal = string.Format("{0}", actual);
      // Both bounds are inclusive. If ExpectedMin is greater than ExpectedMax, the check never
      // passes.
      ResultOk = (remote >= ExpectedMin && remote <= ExpectedMax);
      ResultText = State.Ok;
      if (!ResultOk)
      {
        ResultText = IsError ? State.Error : State.Warning;
      }
    }
  }

}
