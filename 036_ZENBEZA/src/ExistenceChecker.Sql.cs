// The other half of ExistenceChecker: its query, written from its caller (CommonUserAssign checks a user's card
// number against the other users of the devices in the set: @sw_N the devices, @cookie the card number, @index the user).
internal sealed partial class ExistenceChecker
{
    private const string SQL_GET_DEVICE_INDEXES_NON_EMPTY_WITH_SW_NON_ZERO =
        "SELECT [ID_DEVICE] FROM [tZENBEZA_USER] WHERE [ID_DEVICE] IN ({0}) AND [UDField] = @cookie AND [CAppID] <> @index";
}
