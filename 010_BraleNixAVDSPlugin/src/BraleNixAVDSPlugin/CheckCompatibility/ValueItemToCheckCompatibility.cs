/*
 * Compares one column value read for a check against a single expected text and records the
 * outcome, with the same steps as the SQL single-value check but without list support. The
 * constructor stores the table, the instance-name column, the column and an optional extra filter
 * on the base class. Validate decides ResultOk from the formatted text first, and only then swaps
 * numeric expected and actual values for enum names when ValuesDictionary is set.
 */
using EvteTix.Config;
using ZalvaRel.Configuration;

namespace BraleNixAVDSPlugin.CheckCompatibility
{
    public class ValueItemToCheckCompatibility : BaseItemToCheckCompatibility
    {
        private readonly TypeMaker fullTypeMaker;

        public ValueItemToCheckCompatibility(TypeMaker fullTypeMaker, string group, string table, string instanceNameCol, string columnName, string resourceFriendlyName, string expectedVal, string valuesDictionary, bool isError, string additionalWhere = "")
        {
            this.fullTypeMaker = fullTypeMaker;
            Group = group;
            Table = table;
            InstanceNameCol = instanceNameCol;
            ColumnName = columnName;
            ResourceFriendlyName = resourceFriendlyName;
            ExpectedVal = expectedVal;
            ValuesDictionary = valuesDictionary;
            IsError = isError;
            // Defaults to an empty string rather than null.
            AdditionalWhere = additionalWhere;
        }

        public string ExpectedVal { get; set; }

        public string ValuesDictionary { get; set; }

        public override void Validate(object actual)
        {
            ResultVerified = true;

            var expected = ExpectedVal ?? string.Empty;

            ResultActualVal = string.Format(Strings.LABEL_CHECK_STATE_MANY_ITEMS_ACTUAL_VALUE_TEMPLATE, actual);
            if (actual is bool)
            {
                ResultActualVal = ((bool)actual == true) ? Strings.LABEL_YES_VALUE : Strings.LABEL_NO_VALUE;
            }
            // Exact ordinal comparison of the display texts, so "1" and "01" do not match.
            ResultOk = (ResultActualVal == expected);
            ResultExpectedInfo = expected;

            ResultText = State.Ok;
            if (!ResultOk)
            {
                ResultText = IsError ? State.Ko : State.Warning;
            }

            if (!string.IsNullOrEmpty(ValuesDictionary))
            {
                PrintValuesUsingDictionary = true;

                var enumType = fullTypeMaker.GetDefType(ValuesDictionary);
                int[] enumValues = (int[])System.Enum.GetValues(enumType);
                var enumNames = System.Enum.GetNames(enumType);

                if (!string.IsNullOrEmpty(ExpectedVal))
                {
                    // With a dictionary set, both the expected and actual texts must be integer
                    // strings, or int.Parse throws. An integer with no enum member is left as its
                    // number.
                    int searchExp = (int.Parse(ExpectedVal));
                    var exp = System.Array.IndexOf(enumValues, searchExp);
                    if (exp >= 0)
                    {
                        ResultExpectedInfo = enumNames[exp];
                    }
                }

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
