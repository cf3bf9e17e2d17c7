/*
 * Checks one value returned for a check against a configured expected value and fills
 * ResultActualVal, ResultExpectedInfo, ResultOk and ResultText. It can also rewrite numeric values
 * as enum names. An expected value wrapped in braces is read as a comma-separated list of allowed
 * values. Validate decides the outcome on the raw texts first and then applies the enum-name
 * mapping for display, so the mapping never changes ResultOk.
 */
using System.Linq;
using EvteTix.Config;
using ZalvaRel.Configuration;
using System.Text.RegularExpressions;

namespace BraleNixAVDSPlugin.CheckCompatibility
{
    public class SqlValueItemToCheckCompatibility : BaseItemToCheckCompatibility
    {
        private readonly TypeMaker fullTypeMaker;
        private string expectedVal;
        private string sql;
        private string valuesDictionary;
        private bool skipIfNull;
        public SqlValueItemToCheckCompatibility(TypeMaker fullTypeMaker, string group, string sql, string resourceFriendlyName, string expectedVal, string valuesDictionary, bool skipIfNull, bool isError)
        {
            this.fullTypeMaker = fullTypeMaker;
            Group = group;
            Sql  = sql;
            ResourceFriendlyName = resourceFriendlyName;
            ExpectedVal = expectedVal;
            ValuesDictionary = valuesDictionary;
            SkipIfNull = skipIfNull;
            IsError = isError;
            // List form is detected when the text contains a '{' with a '}' somewhere after it, as
            // in "{1,2}". A null or empty expected value never uses list form.
            ExpectedValueAsArray = !string.IsNullOrEmpty(expectedVal) && Regex.IsMatch(expectedVal, "{.*}");
        }

        /// <summary>
        /// Same as the overload above, except that SkipIfNull keeps its default of false.
        /// </summary>
        public SqlValueItemToCheckCompatibility(TypeMaker fullTypeMaker, string group, string sql, string resourceFriendlyName, string expectedVal, string valuesDictionary, bool isError)
        {
            this.fullTypeMaker = fullTypeMaker;
            Group = group;
            Sql = sql;
            ResourceFriendlyName = resourceFriendlyName;
            ExpectedVal = expectedVal;
            ValuesDictionary = valuesDictionary;
            IsError = isError;
            ExpectedValueAsArray = !string.IsNullOrEmpty(expectedVal) && Regex.IsMatch(expectedVal, "{.*}");
        }

        public string ExpectedVal
        {
            get { return expectedVal; }
            set { expectedVal = value; }
        }

        public string Sql
        {
            get { return sql; }
            set { sql = value; }
        }

        public string ValuesDictionary
        {
            get { return valuesDictionary; }
            set { valuesDictionary = value; }
        }

        public bool SkipIfNull
        {
            get { return skipIfNull; }
            set { skipIfNull = value; }
        }

        public override void Validate(object actual)
        {
            ResultVerified = true;

            // A null expected value is compared as the empty string.
            var expected = ExpectedVal ?? string.Empty;

            // A null actual value is passed to string.Format as the argument, which formats it as
            // empty text.
            ResultActualVal = string.Format(Strings.LABEL_CHECK_STATE_MANY_ITEMS_ACTUAL_VALUE_TEMPLATE, actual);
            if (actual is bool)
            {
                ResultActualVal = ((bool) actual == true) ? Strings.LABEL_YES_VALUE : Strings.LABEL_NO_VALUE;
            }
            string[] expectedAsArray = null;
            if (ExpectedValueAsArray)
            {
                // Braces are removed wherever they occur, and the rest is split on commas without
                // trimming. "{1,2,3}" gives "1", "2" and "3", so an actual "2" passes, while "{1,
                // 2}" gives " 2", which never equals "2".
                var temp = expected.Replace("{", string.Empty).Replace("}", string.Empty).Split(',');
                if (temp.Length > 0)
                {
                    expectedAsArray = temp;
                    ResultOk = expectedAsArray.Any(x => x == ResultActualVal);
                }
                else
                {
                    ResultOk = false;
                }
            }
            else
            {
                ResultOk = (ResultActualVal == expected);
            }
            // The raw expected text is reported unless the enum mapping below replaces it.
            ResultExpectedInfo = expected;

            ResultText = State.Ok;
            if (!ResultOk)
            {
                // The failure state follows IsError: Ko when the item is an error, Warning
                // otherwise.
                ResultText = IsError ? State.Ko : State.Warning;
            }

            if (!string.IsNullOrEmpty(ValuesDictionary))
            {
                PrintValuesUsingDictionary = true;

                var enumType = fullTypeMaker.GetDefType(ValuesDictionary);
                // Requires an int-based enum; the values and names arrays are index-aligned.
                int[] enumValues = (int[])System.Enum.GetValues(enumType);
                var enumNames = System.Enum.GetNames(enumType);

                if (!string.IsNullOrEmpty(ExpectedVal))
                {
                    if (expectedAsArray != null)
                    {
                        string temp = string.Empty;
                        foreach (var s in expectedAsArray)
                        {
                            // Each list entry must parse as an integer, or int.Parse throws.
                            // Entries with no matching enum member are left out of the displayed
                            // list, so with only 1 defined, "{1,9}" shows just the name of 1
                            // inside braces.
                            int search = (int.Parse(s));
                            var exp = System.Array.IndexOf(enumValues, search);
                            if (exp >= 0)
                            {
                                temp += (temp != string.Empty ? ", " : string.Empty) + enumNames[exp];
                            }
                        }
                        ResultExpectedInfo = "{" + temp + "}";
                    }
                    else
                    {
                        // When a dictionary is set, a single expected value must be an integer
                        // string.
                        int searchExp = (int.Parse(ExpectedVal));
                        var exp = System.Array.IndexOf(enumValues, searchExp);
                        if (exp >= 0)
                        {
                            ResultExpectedInfo = enumNames[exp];
                        }
                    }
                }
                {
                    // Runs whether or not ExpectedVal is set. When a dictionary is configured, the
                    // actual text must be an integer string, because int.Parse throws on anything
                    // else, including the yes/no labels.
                    if (!string.IsNullOrEmpty(ResultActualVal))
                    {
                        int searchAct = (int.Parse(ResultActualVal));
                        var act = System.Array.IndexOf(enumValues, searchAct);
                        if (act >= 0)
                        {
                            ResultActualVal = enumNames[act];
                        }
                    }
                }
           }
    }
    }
}
