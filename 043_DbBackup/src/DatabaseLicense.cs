/*
 * Writes and checks a one-line license header for a database backup. Backup serializes the current
 * model limits as a JSON object after a fixed prefix. Probe parses such a line and decides whether
 * the local license model may accept it. It dispatches on the local model, sending the Mudl family
 * to CheckMudl and Sudl to CheckSudl; both read the stored model through GetModel. Restore reads
 * nothing, so the header is the whole of this task's output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using LicensingModels;
namespace DbBackup
{
    internal class DatabaseLicense : IBackupTask
    {
        /// <summary>
        /// Ordinal prefix of the header line. The trailing space separates it from the JSON, and
        /// Probe strips exactly this many characters before deserializing.
        /// </summary>
        private const string prefix = "APP-DB-LICENCE ";

        private readonly IModelLimits modelLimits;

        internal DatabaseLicense(IModelLimits modelLimits) => this.modelLimits = modelLimits;

        Action IBackupTask.UpdateProgress { get; set; }

        Task IBackupTask.Backup(TextWriter writer)
        {
            // Keys reuse the IModelLimits property names, so GetModel can find Model under the
            // same nameof. Model is cast to int, which GetModel requires when reading it back.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                { nameof(IModelLimits.Model), (int)modelLimits.Model },
                { nameof(IModelLimits.NumOfPanelsInDB), modelLimits.NumOfPanelsInDB },
                { nameof(IModelLimits.ProductID), modelLimits.ProductID },
                { nameof(IModelLimits.CompanyName), modelLimits.CompanyName },
            };

            StringBuilder buffer = new StringBuilder();
            buffer.Append(prefix);

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            serializer.Serialize(data, buffer);

            string line = buffer.ToString();
            return writer.WriteLineAsync(line);
        }

        bool IBackupTask.Probe(string headerLine)
        {
            // Lines without the prefix are rejected without parsing. A prefixed line with
            // malformed JSON, or without an integer Model, throws instead of returning false.
            if (!headerLine.StartsWith(prefix, StringComparison.Ordinal)) { return false; }

            int prefixLength = prefix.Length;
            string token = headerLine.Substring(prefixLength);

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, object> data = (Dictionary<string, object>)serializer.Deserialize(token, typeof(Dictionary<string, object>));

            switch (modelLimits.Model)
            {
                case LicenseModel.Mudl:
                case LicenseModel.Mudl_Nov:
                case LicenseModel.Mudl_Dec:
                case LicenseModel.Mudl_MoreNov:
                case LicenseModel.Mudl_XXLNov:
                    return CheckMudl(data);
                case LicenseModel.Sudl:
                    return CheckSudl(data);
            }

            // Any other local model accepts no license header.
            return false;
        }

        Task IBackupTask.Restore(IKeyTranslators translators, TextReader reader, bool dry) => Task.Delay(0);

        long IBackupTask.Amount() => 1;

        void IBackupTask.Clear() => throw new NotImplementedException();

        private static LicenseModel GetModel(IDictionary<string, object> data)
        {
            // A missing key or a non-int value, such as a string, is treated as a corrupt backup.
            if (!data.TryGetValue(nameof(IModelLimits.Model), out object model) || !(model is int value)) { throw new InvalidDataException(); }

            return (LicenseModel)value;
        }

        private static bool CheckSudl(IDictionary<string, object> data) => GetModel(data) == LicenseModel.Sudl;

        private bool CheckMudl(IDictionary<string, object> data)
        {
            switch (GetModel(data))
            {
                case LicenseModel.Mudl:
                case LicenseModel.Mudl_Nov:
                case LicenseModel.Mudl_Dec:
                case LicenseModel.Mudl_MoreNov:
                case LicenseModel.Mudl_XXLNov:
                    break;
                default:
                    return false;
            }

            // Relies on enum ordering: the backup is accepted only when its model's value is at
            // most the local one. A backup from a higher Mudl variant is therefore refused by a
            // lower one.
            return modelLimits.Model >= GetModel(data);
        }
    }
}
