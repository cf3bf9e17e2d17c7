/*
 * Reads and writes panel configuration rows through DBMgr, using SQL text held in StringTable.
 * GetDeviceLists builds a dictionary of named picker lists. Most lists are filled by one query per
 * panel; one is built from an enum type that TypeMaker resolves at runtime. LoadBlockSettings
 * first finds the parent id of the first key in the table data. It then substitutes that id and
 * the block index into the caller's SQL and maps the first result row into FunctionSettings.
 * SaveBlockSettings runs two statements in a fixed order, and the second carries the settings
 * values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

static class ConfigQueries
{
  public static Dictionary<string, List<ItemData>> GetDeviceLists(int panelId, IDbCommand dbCmd, TypeMaker tMaker)
  {
    Dictionary<string, List<ItemData>> lists = new Dictionary<string, List<ItemData>>();

    // Dictionary.Add throws on a repeated key, so each list key used in this method must be
    // distinct.
    AddItemList(lists, StringTable.qj(-877430547), StringTable.qj(-877435353), panelId, dbCmd);
    AddItemList(lists, StringTable.qj(-877430632), StringTable.qj(-877438489), panelId, dbCmd);
    AddItemList(lists, StringTable.qj(-877430529), StringTable.qj(-877438556), panelId, dbCmd);
    AddItemList(lists, StringTable.qj(-877430659), StringTable.qj(-877438593), panelId, dbCmd);

    List<ItemData> enumItems = new List<ItemData>();
    Type enumType = tMaker.GetDefType(StringTable.qj(-877438663));
    // The cast to int[] only works when the enum's underlying type is int; any other underlying
    // type makes it throw.
    int[] values = (int[])Enum.GetValues(enumType);
    // GetNames and GetValues are both ordered by value, so index i pairs each name with its own
    // value.
    string[] names = Enum.GetNames(enumType);
    for (int i = 0; i < names.Length; i++)
    {
      enumItems.Add(new ItemData(names[i], values[i], true));
    }
    lists.Add(StringTable.qj(-877430644), enumItems);

    AddItemList(lists, StringTable.qj(-877430611), StringTable.qj(-877438775), panelId, dbCmd);
    AddItemList(lists, StringTable.qj(-877430595), StringTable.qj(-877438844), panelId, dbCmd);
    AddItemList(lists, StringTable.qj(-877430721), StringTable.qj(-877438911), panelId, dbCmd);

    return lists;
  }


  private static void AddItemList(Dictionary<string, List<ItemData>> lists, string key, string sqlFormat,
                                  int panelId, IDbCommand dbCmd)
  {
    // panelId fills placeholder {0}. Each result row must have an int in column 0 and a string in
    // column 1, as read below.
    string sql = string.Format(sqlFormat, panelId);
    List<object[]> rows = DBMgr.GetArray(dbCmd, sql);
    List<ItemData> items = new List<ItemData>();
    foreach (object[] row in rows)
    {
      // Column 0 becomes the item value and column 1 its name; DBNull or another type in either
      // column throws on the cast.
      items.Add(new ItemData((string)row[1], (int)row[0], false));
    }
    lists.Add(key, items);
  }


  public static FunctionSettings LoadBlockSettings(IUdFailureLog log, string sqlFormat, int index, TTableData tableData,
                                                   IDbCommand dbCmd, out int parentId, out int code)
  {
    parentId = 0;
    FunctionSettings settings;
    try
    {
      // Only the first key value is used to find the parent. An empty result makes parentIds[0]
      // throw, which lands in the catch below.
      string sqlParent = string.Format(StringTable.qj(-877438956), tableData.tableName, tableData.keyFieldName,
                                       tableData.keyValuesList[0]);
      ArrayList parentIds = DBMgr.GetSingleValuesArray(dbCmd, sqlParent);
      parentId = (int)parentIds[0];

      // The caller's SQL is a template whose placeholder tokens are replaced as plain text rather
      // than through string.Format: first the parent id, then the block index.
      string sql = sqlFormat.Replace(StringTable.qj(-877438009), parentId.ToString());
      sql = sql.Replace(StringTable.qj(-877437996), index.ToString());
      List<object[]> rows = DBMgr.GetArray(dbCmd, sql);

      // Only the first row is read. Columns 0 to 4 must be non-null ints, while columns 5 to 7
      // fall back to 0 when DBNull.
      code = (int)rows[0][4];

      int value5 = 0;
      if (rows[0][5] != DBNull.Value)
        value5 = (int)rows[0][5];

      int value6 = 0;
      if (rows[0][6] != DBNull.Value)
        value6 = (int)rows[0][6];

      int value7 = 0;
      if (rows[0][7] != DBNull.Value)
        value7 = (int)rows[0][7];

      settings = new FunctionSettings((int)rows[0][0], (int)rows[0][1], (int)rows[0][2], (int)rows[0][3],
                                      value5, value6, value7);
    }
    catch (Exception ex)
    {
      // Any failure, from a missing row to a bad cast, is logged when logging is on and shown to
      // the user. It is reported as code -1 with null settings, and parentId keeps whatever was
      // assigned before the failure.
      if (log.LogOn)
        log.Write(string.Format(StringTable.qj(-877437979), sqlFormat, index, tableData.tableName, dbCmd.CommandText, ex));
      MessageBox.Show(ex.Message);
      code = -1;
      settings = null;
    }
    return settings;
  }


  public static void SaveBlockSettings(FunctionSettings settings, int panelId, int index, int functionId, IDbCommand dbCmd)
  {
    // The first statement takes function id, index and panel id in that argument order. The second
    // takes panel, function and index, then the seven values from the settings object.
    string sql = string.Format(StringTable.qj(-877438201), functionId, index, panelId);
    DBMgr.ModifyData(dbCmd, sql);

    sql = string.Format(StringTable.qj(-877438227), panelId, functionId, index,
                        settings.op(), settings.oq(), settings.os(), settings.ot(),
                        settings.ou(), settings.ov(), settings.ow());
    DBMgr.ModifyData(dbCmd, sql);
  }
}
