// Joined from ZENBEZA 036 (CommonUserDelete.DeleteCommonUserRecord), only the member 004's CommonUserRemove*Group call:
// a shared user's record on BraleNix's DEF_CON (the row PanelRecordWriter inserts) goes once it holds no group.
using System.Data;
using ZalvaRel.Extensions;

namespace BraleNix.ConfigurationControl.Helpers.CommonUsers
{
    /// <summary>
    /// Deletes shared users' records.
    /// </summary>
    public class CommonUserDelete
    {
        internal static void Delete(DbSession cn, int recordId)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = "DELETE FROM [DEF_CON] WHERE [ID] = @ID";
                command.AddParameter("@ID", DbType.Int32).Value = recordId;
                command.ExecuteNonQuery();
            }
        }
    }
}
