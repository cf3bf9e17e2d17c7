namespace ZalvaRel.Templates
{
    public sealed partial class UdDeviceTemplateManager
    {
        private sealed partial class TemplateLoadContext
        {
            /// <summary>
            /// Gets the family and version the template's header names; when the load checks
            /// versions, the provider checks them against the database.
            /// </summary>
            public void CheckTemplate(string family, string templateVersion)
            {
                if (CheckVersion)
                {
                    Manager.provider.CheckTemplateVersion(Connection, family, templateVersion);
                }
            }
        }
    }
}
