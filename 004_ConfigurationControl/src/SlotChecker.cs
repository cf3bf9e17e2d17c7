// The card check AtsDeviceConfigurator makes when a user's card is edited; written from its caller on the table 003's
// CardUserForm keeps the panel's cards in (TC$ACCESS_CONTROLLERS_USERS, cards in their stored format 0, per device).
using System;
using System.Data;
using ZalvaRel.Extensions;

internal sealed partial class SlotChecker
{
    /// <summary>
    /// True when a user of the panel already holds <paramref name="storedCard"/> (format 0).
    /// </summary>
    internal static bool IsCardInUse(string storedCard, int panelId, IDbConnection connection)
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = "SELECT COUNT(*) FROM [TC$ACCESS_CONTROLLERS_USERS] WHERE [ACCESS_CONTROLLER_ID] = @ACCESS_CONTROLLER_ID AND [CARD_DATA] = @CARD_DATA";
            command.AddParameter("@ACCESS_CONTROLLER_ID", DbType.Int32).Value = panelId;
            command.AddParameter("@CARD_DATA", DbType.String).Value = storedCard;
            return Convert.ToInt32(command.ExecuteScalar()) > 0;
        }
    }
}
