/*
 * Supplies fixed default values for plugin parameters by name and returns null for any name it
 * does not know.
 */
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

internal sealed class DefaultParameters : IUdDefaultParameters
{
    private readonly IUdEnvironmentInfo env;

    internal DefaultParameters(IUdEnvironmentInfo env)
    {
        this.env = env;
    }

    string IUdDefaultParameters.this[string name]
    {
        get
        {
            // One parameter name and its default are kept in resource strings and are checked
            // before the fixed names.
            if (name == ResourceStrings.GetString(-549367242))
            {
                return ResourceStrings.GetString(-549367123);
            }

            switch (name)
            {
                case "UseCustomLineTerminator":
                case "AutoReadResponses":
                    // Values are returned as ToString text, so these give "False" and
                    // TimeoutInterval gives "5000".
                    return false.ToString();
                case "UseCustomTimeout":
                    return false.ToString();
                case "TimeoutInterval":
                    return 5000.ToString();
                case "IsSmartPacketSupported":
                    return 1.ToString();
                default:
                    return null;
            }
        }
    }
}
