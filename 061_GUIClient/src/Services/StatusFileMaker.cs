/*
 * Writes a status file at the path taken from the command-line arguments, with the code on the
 * first line and then the message if there is one. Only the first call on an instance does
 * anything, and there is nothing to do when no path was given.
 */
using GUIClient.Api;
using System;
using System.IO;
using System.Text;

namespace GUIClient.Services
{
    internal sealed class StatusFileMaker : IStatusFileMaker
    {
        private readonly string path;
        private bool statusFileCreated = false;

        internal StatusFileMaker(ICommandLineArgs args)
        {
            path = args.StatusPath;
        }

        void IStatusFileMaker.MakeStatusFile(string code, string message)
        {
            // Do nothing if path is not specified or already created
            if (string.IsNullOrEmpty(path) || statusFileCreated)
                return;

            // Set before writing, so a failed write is not retried by later calls.
            statusFileCreated = true;
            var sb = new StringBuilder().AppendLine(code);

            if (!string.IsNullOrEmpty(message))
                sb.Append(message);

            var content = sb.ToString();

            try
            {
                // E.g. code "0" with message "ok" writes "0", a newline, then "ok"; write errors
                // are swallowed.
                File.WriteAllText(path, content);
            }
            catch (Exception)
            {
            }
        }
    }
}
