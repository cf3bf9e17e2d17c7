/*
 * Compares a list of expected-versus-actual rows for one check and records, per row, a
 * description, display texts for the expected and actual values, a match flag and a state.
 * Validate receives the rows as a List<object[]> whose elements are label, expected value and
 * actual value. It rebuilds all five arrays at the same length, so they stay index-aligned. When
 * ValuesDictionary names a type, its enum members are loaded into a lookup so numeric texts can be
 * shown as member names, but only after each match has been decided.
 */
using System.Collections.Generic;
using EvteTix.Config;
using ZalvaRel.Configuration;

namespace BraleNixAVDSPlugin.CheckCompatibility
{
    public class SqlManyValuesItemToCheckCompatibility : BaseItemToCheckCompatibility
    {
        /// <summary>
        /// Turns the type name held in ValuesDictionary into an enum type inside Validate.
        /// </summary>
        private readonly TypeMaker fullTypeMaker;
        private string sql;
        private string valuesDictionary;
        private string[] descriptions;
        private string[] expectedValues;
        private string[] actualValues;
        /// <summary>
        /// Per-row state, parallel to the other arrays: Ok on a match, otherwise Error or Warning
        /// depending on IsError.
        /// </summary>
        private State[] resultTexts;
        private bool[] resultBools;

        public SqlManyValuesItemToCheckCompatibility(TypeMaker fullTypeMaker, string group, string sql, string resourceFriendlyName, string valuesDictionary, bool isError)
        {
            this.fullTypeMaker = fullTypeMaker;
            Group = group;
            Sql  = sql;
            ResourceFriendlyName = resourceFriendlyName;
            ValuesDictionary = valuesDictionary;
            IsError = isError;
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

        public string[] Descriptions
        {
            get { return descriptions; }
            set { descriptions = value; }
        }

        public string[] ExpectedValues
        {
            get { return expectedValues; }
            set { expectedValues = value; }
        }

        public string[] ActualValues
        {
            get { return actualValues; }
            set { actualValues = value; }
        }

        public State[] ResultTexts
        {
            get { return resultTexts; }
            set { resultTexts = value; }
        }

        public bool[] ResultBools
        {
            get { return resultBools; }
            set { resultBools = value; }
        }


        public override void Validate(object actual)
        {
            // Set even when actual is null; in that case the arrays keep whatever they held
            // before, which is null on a fresh instance.
            ResultVerified = true;

            if (actual != null)
            {
                // Keyed by each enum value's decimal text, for example "3", with the member name
                // as the value. It stays empty when no dictionary is configured, and an empty
                // lookup turns off the name substitution below.
                var sortedList = new SortedList<string, string>();

                if (!string.IsNullOrEmpty(ValuesDictionary))
                {
                    PrintValuesUsingDictionary = true;

                    var enumType = fullTypeMaker.GetDefType(ValuesDictionary);
                    // The cast requires an int-based enum. GetValues and GetNames both list
                    // members ordered by value, so index z pairs each value with its name.
                    int[] enumValues = (int[]) System.Enum.GetValues(enumType);
                    var enumNames = System.Enum.GetNames(enumType);

                    for (int z = 0; z < enumValues.Length; z++)
                    {
                        sortedList.Add(enumValues[z].ToString(), enumNames[z]);
                    }
                }

                // The cast throws if actual is not a List<object[]>, and each row needs at least
                // three elements.
                var items = (List<object[]>)actual;

                resultTexts = new State[items.Count];
                expectedValues = new string[items.Count];
                actualValues = new string[items.Count];
                descriptions = new string[items.Count];
                resultBools = new bool[items.Count];

                for (int i = 0; i < items.Count; i++)
                {
                    descriptions[i] = string.Format(Strings.LABEL_SQL_MANY_ITEMS_FOR_CHK_COMP_DESCRIPTION_TEMPLATE, items[i][0]);
                    var sExpected = string.Format(Strings.LABEL_SQL_MANY_ITEMS_FOR_CHK_COMP_EXPECTED_VALUE_TEMPLATE, items[i][1]);
                    // Booleans are shown as the localized yes/no labels instead of the formatted
                    // template.
                    if (items[i][1] is bool)
                    {
                        sExpected = ((bool)items[i][1]) ? Strings.LABEL_YES_VALUE : Strings.LABEL_NO_VALUE;
                    }
                    expectedValues[i] = sExpected;
                    var sActual = string.Format(Strings.LABEL_SQL_MANY_ITEMS_FOR_CHK_COMP_ACTUAL_VALUE_TEMPLATE, items[i][2]);
                    if (items[i][2] is bool)
                    {
                        sActual = ((bool)items[i][2]) ? Strings.LABEL_YES_VALUE : Strings.LABEL_NO_VALUE;
                    }
                    actualValues[i] = sActual;

                    // The match is decided on the formatted texts before any enum names replace
                    // them, so the substitution only changes what is displayed.
                    ResultBools[i] = expectedValues[i] == actualValues[i];
                
                    if (sortedList.Count > 0)
                    {
                        // Substitution happens only when the formatted text equals an enum value's
                        // decimal string exactly; for example "2" becomes that member's name, and
                        // any other text is kept as it is.
                        if (sortedList.ContainsKey(expectedValues[i]))
                        {
                            expectedValues[i] = sortedList[expectedValues[i]];
                        }
                        if (sortedList.ContainsKey(actualValues[i]))
                        {
                            actualValues[i] = sortedList[actualValues[i]];
                        }
                    }
                    resultTexts[i] = State.Ok;

                    if (!ResultBools[i])
                    {
                        resultTexts[i] = IsError ? State.Error : State.Warning;
                    }
                }
            }
        }
    }
}
