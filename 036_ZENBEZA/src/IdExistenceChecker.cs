using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;

// Checks whether rows exist for a set of key table indexes.
internal sealed class IdExistenceChecker : IDisposable
{
   private readonly IDbCommand cmd;
   /// <summary>
   /// The key table index list.
   /// </summary>
   private readonly HashSet<int> keyTblIndexLis;

   /// <summary>
   /// Instance for <see cref="IdExistenceChecker"/> class.
   /// </summary>
   /// <param name="scope">The scope that creates the command.</param>
   /// <param name="initialValues">Initial key.</param>
   internal IdExistenceChecker(DbTransactionScope scope, IEnumerable<int> initialValues)
   {
      cmd = scope.CreateCommand();
      keyTblIndexLis = new(initialValues);
   }

   /// <summary>
   /// Initializes an instance of the <see cref="IdExistenceChecker"/> class.
   /// </summary>
   /// <param name="dBConnection">Database connection.</param>
   /// <param name="keyValue">Key value.</param>
   private IdExistenceChecker(IDbConnection dBConnection, int keyValue)
   {
      cmd = dBConnection.CreateCommand();
      keyTblIndexLis = new();
      keyTblIndexLis.Add(keyValue);
   }

   /// <summary>
   /// Checks whether a row exists for the selected value.
   /// </summary>
   /// <param name="propStr">The prop string value.</param>
   /// <param name="selectedVaue">Selected value.</param>
   /// <param name="dB">Database connection.</param>
   /// <returns>True if a row exists.</returns>
   internal static bool ExistsFor(string propStr, int selectedVaue, IDbConnection dB)
   {
      // The single-key checker wraps its one value in the set and disposes the command when
      // finished.
      IdExistenceChecker dBCmdHelper = new(dB, selectedVaue);

      try
      {
         return dBCmdHelper.ExistsInSet(propStr, 0);
      }
      finally
      {
         ((IDisposable)dBCmdHelper).Dispose();
      }
   }

   /// <summary>
   /// Checks whether a row exists for any of the key table indexes.
   /// </summary>
   /// <param name="propStr">The Property string value.</param>
   /// <param name="keyTableIndex">Key table index.</param>
   /// <returns>True if a row exists.</returns>
   internal bool ExistsInSet(string propStr, int keyTableIndex)
   {
      cmd.Parameters.Clear();
      // Key parameter names start at @p2. When the counter reaches 1000, which is after 998 keys,
      // one batch is sent.
      int index = 2;
      List<string> selectChildren = new();
      string pKeyStr;

      foreach (int v in keyTblIndexLis)
      {
         pKeyStr = string.Format("@p{0}", index++);
         selectChildren.Add(pKeyStr);
         cmd.AddParameter(pKeyStr, DbType.Int32).Value = v;

         // A batch query returns early as soon as any row is found; otherwise the parameters and
         // the list are reset for the next batch.
         if (index >= 1000)
         {
            // Only the key parameters appear in the SQL text. The two common parameters are added
            // but never referenced in the statement.
            AddCommonParameters(propStr, keyTableIndex);
            cmd.CommandText = string.Format("SELECT * FROM Notification_Notification where KeyTableIndex in ({0})", string.Join(", ", selectChildren));
            using (IDataReader reader = cmd.ExecuteReader())
            {
               if (reader.Read())
                  return true;
            }

            cmd.Parameters.Clear();
            selectChildren.Clear();
            index = 2;
         }
      }

      // An index still at 2 means no keys are left after the last batch, so the answer is false.
      // An empty initial set never queries at all.
      if (index <= 2)
         return false;

      AddCommonParameters(propStr, keyTableIndex);

      cmd.CommandText = string.Format("SELECT * FROM Notification_Notification where KeyTableIndex in ({0})", string.Join(", ", selectChildren));
      using IDataReader reader1 = cmd.ExecuteReader();
      return reader1.Read();
   }

   private void AddCommonParameters(string propStr, int keyTableIndex)
   {
      cmd.AddParameter("@p_propStr", DbType.String, 59).Value = propStr;
      cmd.AddParameter("@p_keyTableIndex", DbType.Int32).Value = keyTableIndex;
   }

   void IDisposable.Dispose()
   {
      cmd.Dispose();
   }
}
