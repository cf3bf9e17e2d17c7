internal sealed partial class EntryIndex
{
    internal sealed partial class EntryRecord
    {
        /// <summary>
        /// True when the entry's element path, key, kind and id are the given section, key, group
        /// and label (ordinal).
        /// </summary>
        internal bool Match(string section, string key, string group, string label)
        {
            return string.Equals(this.path, section, System.StringComparison.Ordinal)
                && string.Equals(this.source, key, System.StringComparison.Ordinal)
                && string.Equals(this.kind, group, System.StringComparison.Ordinal)
                && string.Equals(this.id, label, System.StringComparison.Ordinal);
        }

        /// <summary>The table the entry maps to.</summary>
        internal string GetTargetPath() => this.targetPath;

        /// <summary>The column of the mapped value.</summary>
        internal string GetTargetSource() => this.targetSource;

        /// <summary>The column of the mapped type.</summary>
        internal string GetTargetId() => this.targetId;

        /// <summary>The resource name of the mapped value.</summary>
        internal string GetTargetLabel() => this.targetLabel;

        /// <summary>The resource name of the mapped type.</summary>
        internal string GetTargetKind() => this.targetKind;
    }
}
