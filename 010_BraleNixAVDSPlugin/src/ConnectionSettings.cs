/*
 * Holds four connection fields (code, first key, second key, account code) as strings in fixed
 * slots. They are parsed from a newline-separated string or copied from host configuration
 * parameters, and joined back by ToString. Each slot has a validator at the same index.
 * Construction copies raw text without checking it, while every setter goes through the private
 * indexer, which rejects a bad value before storing it. IsValidConnectionString parses into a
 * throwaway instance and checks all four slots, including any defaults left in place.
 */
using System;

internal sealed partial class ConnectionSettings : global::UdPluginApi.Data.IUdConfigurationParameters, global::UdPluginApi.Data.IUdTransaction, global::System.IDisposable {
    /// <summary>
    /// Copied from host parameters; the string-based constructor leaves it at zero.
    /// </summary>
    private int deviceIdentifier;

    /// <summary>
    /// Slots 0 to 2 default to StringTable entries, with slots 1 and 2 sharing one entry, and slot
    /// 3 starts empty; any slot not supplied keeps its default.
    /// </summary>
    private readonly string[] values = new string[] { StringTable.sl(-1373197804), StringTable.sl(-1373197793), StringTable.sl(-1373197793), string.Empty };

    internal ConnectionSettings(string connectionString) {
        if (!string.IsNullOrEmpty(connectionString)) {
            string[] parts = connectionString.Split('\n');
            // Extra lines beyond four are dropped and missing ones keep their defaults: "A\nB"
            // sets slot 0 to A and slot 1 to B, leaving slots 2 and 3 untouched. No validator runs
            // here.
            global::System.Array.Copy(parts, this.values, global::System.Math.Min(parts.Length, this.values.Length));
        }
    }

    internal ConnectionSettings(global::UdPluginApi.Data.IUdConfigurationParameters parameters) {
        if (((object)parameters) != null) {
            this.deviceIdentifier = parameters.DeviceIdentifier;
            string[] parts = parameters.ConnectionString.Split('\n');
            global::System.Array.Copy(parts, this.values, global::System.Math.Min(parts.Length, this.values.Length));
            // This overwrites any fourth line of ConnectionString and, unlike the copied slots, is
            // validated, so an invalid account code throws ArgumentException from the indexer. A
            // null AccountCode is stored as empty.
            this.SetAccountCode(((object)parameters.AccountCode) != null ? parameters.AccountCode : string.Empty);
        }
    }
    /// <summary>
    /// Aligned with values by index: slot 0 takes 4 to 10 characters, slots 1 and 2 take 0 to 12,
    /// and slot 3 takes 0 to 16, each with its own character set.
    /// </summary>
    private static readonly System.Predicate<string>[] validators = new System.Predicate<string>[] { ConnectionSettings.IsValidCode, ConnectionSettings.IsValidKey, ConnectionSettings.IsValidKey, ConnectionSettings.IsValidAccountCode };

    internal bool IsValidAt(int index) {
        // An index outside 0 to 3 throws IndexOutOfRangeException from the arrays.
        return ConnectionSettings.validators[index](this.values[index]);
    }

    internal static bool IsValidConnectionString(string connectionString) {
        ConnectionSettings settings = new ConnectionSettings(connectionString);
        // Stops at the first failing slot. A null or empty string leaves every default in place,
        // so the result then depends only on the defaults.
        for (int index = 0; index < settings.values.Length; index++)
            if (!settings.IsValidAt(index)) return false;
        return true;
    }

    internal string GetCode() {
        return this[0];
    }

    internal void SetCode(string value) {
        this[0] = value;
    }

    internal string GetFirstKey() {
        return this[1];
    }

    internal void SetFirstKey(string value) {
        this[1] = value;
    }

    internal string GetSecondKey() {
        return this[2];
    }

    internal void SetSecondKey(string value) {
        this[2] = value;
    }

    internal string GetAccountCode() {
        return this[3];
    }

    internal void SetAccountCode(string value) {
        this[3] = value;
    }

    [System.Runtime.CompilerServices.IndexerName("Value")]
    private string this[int index] {
        get { return this.values[index]; }
        set {
            // Checking before the store means a rejected value leaves the slot unchanged. The
            // getter does no check and can return unvalidated text from construction.
            if (!ConnectionSettings.validators[index](value)) throw new System.ArgumentException(StringTable.sl(-1373197774));
            this.values[index] = value;
        }
    }

    /// <summary>
    /// Joins all four slots, including untouched defaults, with a separator from StringTable; the
    /// host reads this same text as ConnectionString.
    /// </summary>
    public override string ToString() {
        return string.Join(StringTable.sl(-1373197614), this.values);
    }

    internal static bool IsValidCode(string value) {
        // Length is checked before characters: "123" fails at 3 < 4, while a 4-character value
        // passes only if IsDisallowed flags none of its characters.
        return ConnectionSettings.IsValid(value, 4, 10, StringTable.sl(-1373197606));
    }

    internal static bool IsValidKey(string value) {
        // A minimum of 0 lets the empty string pass, so an empty key or account code is valid.
        return ConnectionSettings.IsValid(value, 0, 12, StringTable.sl(-1373197589));
    }

    internal static bool IsValidAccountCode(string value) {
        return ConnectionSettings.IsValid(value, 0, 16, StringTable.sl(-1373197487));
    }

    /// <summary>
    /// Null fails, and so does any length outside the inclusive range. Otherwise the value passes
    /// unless filter.IsDisallowed flags one of its characters.
    /// </summary>
    private static bool IsValid(string value, int minLength, int maxLength, string characters) {
        // The filter only carries the characters argument so that its IsDisallowed method can
        // serve as the Array.Exists predicate.
        CharacterFilter filter = new CharacterFilter {
            characters = characters
        };
        if (value == null) return false;
        if (value.Length < minLength || value.Length > maxLength) return false;
        return !global::System.Array.Exists(value.ToCharArray(), filter.IsDisallowed);
    }

    string global::UdPluginApi.Data.IUdConfigurationParameters.ConnectionString => ToString();

    /// <summary>
    /// Assigning through the interface is validated like SetAccountCode and throws on a bad value.
    /// </summary>
    string global::UdPluginApi.Data.IUdConfigurationParameters.AccountCode { get => GetAccountCode(); set => SetAccountCode(value); }

    public int DeviceIdentifier { get => deviceIdentifier; set => deviceIdentifier = value; }

    /// <summary>
    /// Setters write straight into values, so no pending state is kept for Commit or Rollback.
    /// </summary>
    void global::UdPluginApi.Data.IUdTransaction.Commit() { }

    void global::UdPluginApi.Data.IUdTransaction.Rollback() { }

    void global::System.IDisposable.Dispose() { }

    private sealed partial class CharacterFilter {
        public string characters;
    }
}
