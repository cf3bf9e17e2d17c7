/*
 * Reads and writes a device's connection parameters, updates its account code, and validates an
 * account code either from a parameter set or by device id.
 */
using UdPluginApi.Data;

namespace UdPluginApi.Framework
{
    /// <summary>
    /// IUdActivator's Configure overloads take this as their validator.
    /// </summary>
    public delegate bool ValidateConfigurationParameters(IUdConfigurationParameters parameters);
    public interface IUdAuthorizationParametersHelper
    {
        IUdConfigurationParameters Read(int deviceIdentifier);
        void Write(IUdConfigurationParameters parameters, int deviceIdentifier);
        void AccountCodeUpdate(int deviceIdentifier, string accountCode);
        bool ValidateAccountCode(IUdConfigurationParameters parameters);
        bool ValidateAccountCode(int deviceIdentifier, string accountCode);
    }
}
