// ExportOptionsDialog's scope, which no file of the tree declares: written from its callers. The
// dialog offers the log content only in ImportCfg; the device class opens it Full (stand-alone, or
// with the CDC data permission) or Limited, which are those two scopes.
internal sealed partial class ExportOptionsDialog
{
    internal enum ExportScope
    {
        ExportCfg,
        ImportCfg,
        Full = ImportCfg,
        Limited = ExportCfg
    }
}
