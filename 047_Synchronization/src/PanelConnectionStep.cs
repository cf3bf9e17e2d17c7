// Joined from EvteTix 014 (PanelConnectionStep.cs) into the IXRIREL family for PanelConnection's upload, panel-master synchronization and log upload.
// Its hidden strings (EvteTix's StringLookup numbers) are asked of 047's own string table, ResourceLookup ("#" + n).
using System;
using System.Collections.Generic;
using System.Data;
using IXRIREL.Config;
using IXRIREL.Panel.Connection;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;

internal sealed class PanelConnectionStep : IJobStep {
    private readonly IDbConnection connection;
    private readonly PanelConnection panel;
    private readonly PanelMode mode;
    private readonly bool verifyInPartialMode;
    private Action completed;

    internal PanelConnectionStep(IDbConnection connection, PanelConnection panel, PanelMode mode, bool verifyInPartialMode) : base(1, CultureResources.GetString(ResourceLookup.GetString(1514098555))) {
        this.connection = connection;
        this.panel = panel;
        this.mode = mode;
        this.verifyInPartialMode = verifyInPartialMode;
    }

    /// <summary>
    /// Lock-free add: retries the combine until no other thread replaced the delegate in between.
    /// </summary>
    internal void AddCompleted(Action handler) {
        Action current = this.completed;
        Action previous;
        do {
            previous = current;
            Action combined = (Action) Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref this.completed, combined, previous);
        } while (current != previous);
    }
    /// <summary>
    /// Lock-free removal with the same retry loop as AddCompleted.
    /// </summary>
    internal void RemoveCompleted(Action handler) {
        Action current = this.completed;
        Action previous;
        do {
            previous = current;
            Action remaining = (Action) Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref this.completed, remaining, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Reads panel info first, then checks stored configuration against it in a way that depends on
    /// the mode; the completed handlers fire only if no check throws.
    /// </summary>
    internal override void Execute() {
        PanelState state = this.panel.GetPanelInfo(true);
        switch (this.mode) {
            case PanelMode.Offline:
                this.panel.VerifyConfigurationOptions(false, false);
                break;
            case PanelMode.Upload:
            case PanelMode.Setup:
                this.VerifyPanelConfiguration(state, true);
                this.panel.VerifyConfigurationOptions(false, true);
                break;
            case PanelMode.Download:
            case PanelMode.Compare:
                // Download and Compare verify the stored configuration only when asked, and never
                // the third value.
                if (this.verifyInPartialMode) this.VerifyPanelConfiguration(state, false);
                this.panel.VerifyConfigurationOptions(true, false);
                break;
            default:
                this.VerifyPanelConfiguration(state, true);
                this.panel.VerifyConfigurationOptions(true, true);
                break;
        }

        // Copied to a local so a concurrent removal cannot null the field between the check and
        // the call.
        Action handler = this.completed;
        if (handler != null) handler();
    }

    /// <summary>
    /// Compares up to three stored values against the live panel; a NULL column means no
    /// expectation and is skipped.
    /// </summary>
    private void VerifyPanelConfiguration(PanelState state, bool checkThird) {
        using (IDbCommand command = this.connection.CreateCommand()) {
            command.CommandText = ResourceLookup.GetString(1514098601);
            command.AddParameter(ResourceLookup.GetString(1514097755), DbType.Int32).Value = this.panel.GetPanelId();
            command.Prepare();
            using (IDataReader reader = command.ExecuteReader()) {
                int firstOrdinal = reader.GetOrdinal(ResourceLookup.GetString(1514098210));
                int secondOrdinal = reader.GetOrdinal(ResourceLookup.GetString(1514098227));
                int thirdOrdinal = reader.GetOrdinal(ResourceLookup.GetString(1514098255));
                // The result of Read is not checked, so an empty result makes the following column
                // reads throw.
                reader.Read();
                int? stored;
                int? firstMismatch = null;
                if (!reader.IsDBNull(firstOrdinal)) {
                    firstMismatch = reader.GetInt32(firstOrdinal);
                    stored = firstMismatch;
                    int actual = state.GetKeyCount();
                    // A matching value clears the mismatch; a value that differs stays set and is
                    // reported with the stored number.
                    if (stored.GetValueOrDefault() == actual && stored.HasValue) firstMismatch = null;
                }

                int? secondMismatch = null;
                if (!reader.IsDBNull(secondOrdinal)) {
                    secondMismatch = reader.GetInt32(secondOrdinal);
                    stored = secondMismatch;
                    int actual = state.GetStatus();
                    if (stored.GetValueOrDefault() == actual && stored.HasValue) secondMismatch = null;
                }

                int? thirdMismatch = null;
                if (checkThird && !reader.IsDBNull(thirdOrdinal)) {
                    thirdMismatch = reader.GetInt32(thirdOrdinal);
                    stored = thirdMismatch;
                    int actual = state.GetKeyLength();
                    if (stored.GetValueOrDefault() == actual && stored.HasValue) thirdMismatch = null;
                }

                // One exception carries every mismatching stored value, so all differences are
                // reported together.
                if (firstMismatch != null || secondMismatch != null || thirdMismatch != null) throw new IncorrectPanelConfigException(firstMismatch, secondMismatch, thirdMismatch);
            }
        }
    }
}
