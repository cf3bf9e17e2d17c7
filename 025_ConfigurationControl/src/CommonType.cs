/*
 * Carries two independent helpers. SlotSet stores a base value and eight integer slots, all fixed
 * at construction, and IsEmpty and Matches look only at the eight slots. CheckedListHelper treats
 * ColNum numbered columns of one table row (a prefix plus 1..ColNum) as on/off flags.
 * LoadCheckedItems shows those flags in a CheckedListBox, SaveCheckedItems writes the boxes back
 * as 1 or 0, and ReadCheckedSummary lists the positions that hold 1. The property-grid editor
 * calls these three in that order around showing the list.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;

sealed internal class SlotSet
{
	private int m_val;
	private int m_val1;
	private int m_val2;
	private int m_val3;
	private int m_val4;
	private int m_val5;
	private int m_val6;
	private int m_val7;
	private int m_val8;

	internal SlotSet(int val, int val1, int val2, int val3, int val4,
		int val5, int val6, int val7, int val8)
	{
		SetValue(val);
		SetValue1(val1);
		SetValue2(val2);
		SetValue3(val3);
		SetValue4(val4);
		SetValue5(val5);
		SetValue6(val6);
		SetValue7(val7);
		SetValue8(val8);
	}

	/// <summary>
	/// BaseValue is not part of the test, so a set with a nonzero base and eight zero slots still
	/// counts as empty.
	/// </summary>
	internal bool IsEmpty()
	{
		return (ValueOne() == 0 && ValueTwo() == 0 && ValueThree() == 0
			 && ValueFour() == 0 && ValueFive() == 0 && ValueSix() == 0
			 && ValueSeven() == 0 && ValueEight() == 0);
	}

	/// <summary>
	/// Compares slot by slot and ignores BaseValue, so two sets with different bases but equal
	/// slots match; a null argument never matches.
	/// </summary>
	public bool Matches(SlotSet val)
	{
		if (val == null)
			return false;

		return (ValueOne() == val.ValueOne() && ValueTwo() == val.ValueTwo()
			&& ValueThree() == val.ValueThree() && ValueFour() == val.ValueFour()
			&& ValueFive() == val.ValueFive() && ValueSix() == val.ValueSix()
			&& ValueSeven() == val.ValueSeven() && ValueEight() == val.ValueEight());
	}

	#region Properties
	public int BaseValue()
	{
		return m_val;
	}

	private void SetValue(int value)
	{
		m_val = value;
	}

	public int ValueOne()
	{
		return m_val1;
	}

	private void SetValue1(int value)
	{
		m_val1 = value;
	}

	public int ValueTwo()
	{
		return m_val2;
	}

	private void SetValue2(int value)
	{
		m_val2 = value;
	}

	public int ValueThree()
	{
		return m_val3;
	}

	private void SetValue3(int value)
	{
		m_val3 = value;
	}

	public int ValueFour()
	{
		return m_val4;
	}

	private void SetValue4(int value)
	{
		m_val4 = value;
	}

	public int ValueFive()
	{
		return m_val5;
	}

	private void SetValue5(int value)
	{
		m_val5 = value;
	}

	public int ValueSix()
	{
		return m_val6;
	}

	private void SetValue6(int value)
	{
		m_val6 = value;
	}

	public int ValueSeven()
	{
		return m_val7;
	}

	private void SetValue7(int value)
	{
		m_val7 = value;
	}

	public int ValueEight()
	{
		return m_val8;
	}

	private void SetValue8(int value)
	{
		m_val8 = value;
	}
	#endregion
}

sealed internal class CheckedListHelper
{
	public CheckedListHelper() { }

	/// <summary>
	/// Builds the statement by plain concatenation. Example: prefix "P", table "T", key field "ID",
	/// ColNum 3 and keyValue 7 give "SELECT P1, P2, P3 FROM T WHERE ID=7".
	/// </summary>
	protected static string BuildColumnList(string modifyObject, string modifyKey,
		string keyFieldName, int ColNum, int keyValue)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder("SELECT ");
		for (int index = 1; index <= ColNum; index++)
		{
			sb.Append(modifyObject + index.ToString());
			if (index < ColNum)
			{
				sb.Append(", ");
			}	
		}

		sb.Append(' ');
		sb.Append("FROM ");
		sb.Append(modifyKey);
		sb.Append(" WHERE ");
		sb.Append(keyFieldName);
		sb.Append("=");
		sb.Append(keyValue.ToString());
		
		return sb.ToString();
	}

	public static void LoadCheckedItems(CheckedListBox ListBox, IDbCommand sqlCmd, string ModifyObject,
		string modifyKey, string KeyFieldName, int ColNum, int keyValue)
	{
		int index;

		string commandText = BuildColumnList(ModifyObject, modifyKey, KeyFieldName, ColNum, keyValue);

		// Only the first returned row is used, so the query must return at least one row for
		// values[0] to exist.
		List<object[]> values = ZalvaRel.Configuration.DBMgr.GetArray(sqlCmd, commandText);

		// The items are rebuilt unchecked, one per column, so item i lines up with column i+1 of
		// the row.
		ListBox.Items.Clear();
		for (int No = 1; No <= ColNum; No++)
		{
			ListBox.Items.Add(ModifyObject + "Port_num" + No.ToString());
		}

		object[] val = values[0];
		for (index = 0; index < val.Length; index++)
		{
			// A database NULL gives an empty string from ToString and leaves its box unchecked. A
			// number other than 1 also stays unchecked, because the list was just cleared.
			if (string.IsNullOrEmpty(val[index].ToString()))
			{
				ListBox.SetItemChecked(index, false);
				continue;
			}
			
			if (int.Parse(val[index].ToString()) == 1)
			{
				ListBox.SetItemChecked(index, true);
			}
		}
	}

	public static void SaveCheckedItems(CheckedListBox ListBox, IDbCommand sqlCmd, string ModifyObject,
		string modifyKey, string KeyFieldName, int ColNum, int keyValue)
	{

		System.Text.StringBuilder sb = new System.Text.StringBuilder("UPDATE ");
		sb.Append(modifyKey);
		sb.Append(" SET ");

		// Items are zero-based while columns start at 1, hence index-1. Example: three items with
		// only the second checked give "UPDATE T SET P1=0, P2=1, P3=0 WHERE ID=7".
		for (int index = 1; index <= ColNum; index++)
		{
			bool isChecked = ListBox.GetItemChecked(index-1);
			sb.Append(ModifyObject);
			sb.Append(index.ToString());
			sb.Append("=");
			if (isChecked)
			{
				sb.Append('1');
			}
			else
			{
				sb.Append('0');
			}
			if (index < ColNum)
			{
				sb.Append(", ");
			}	
		}
		sb.Append(" WHERE ");
		sb.Append(KeyFieldName);
		sb.Append("=");
		sb.Append(keyValue.ToString());

		sqlCmd.CommandText = sb.ToString();
		sqlCmd.ExecuteNonQuery();
	}

	public static string ReadCheckedSummary(IDbCommand DBCmd, string ModifyObject, string Table,
		string KeyFieldName, int ColNum, int keyValue)
	{
		string sqlString = BuildColumnList(ModifyObject, Table, KeyFieldName, ColNum, keyValue);
		List<object[]> values = ZalvaRel.Configuration.DBMgr.GetArray(DBCmd, sqlString);
		
		object[] val = values[0];

		System.Text.StringBuilder sb = new System.Text.StringBuilder("[");
		// Positions are reported one-based, each followed by a space. A row (1, 0, 1) yields "[1 3
		// ]", and a row with no 1 yields "[]".
		for (int i = 0; i < val.Length; i++)
		{
			if (!string.IsNullOrEmpty(val[i].ToString()))
			{
				if (int.Parse(val[i].ToString()) == 1)
				{
					sb.Append((i+1).ToString());
					sb.Append(' ');
				}
			}
		}
		
		sb.Append(']');
		
		return sb.ToString();

	}
			
}
