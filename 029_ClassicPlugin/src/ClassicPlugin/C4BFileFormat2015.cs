/*
 * Describes the *.c4b file format to the host through IUdManagerFormatInfo: a localized
 * description, a fixed GUID identifier and a flag marking the format as not native.
 */
using System;
using UdPluginApi.Data;

namespace ClassicPlugin
{
    public class C4BFileFormat2015 : IUdManagerFormatInfo
    {
        public C4BFileFormat2015()
        { }

        /// <summary>
        /// Returned as FormatIdentifier by every instance.
        /// </summary>
        private static readonly Guid description = new Guid("f7a28a73-3b54-46f7-82fd-1de614207045");

        #region IUdManagerFormatInfo Members

        string IUdManagerFormatInfo.Description
        {
            get { return LocalizedStrings.GetStringResource06(); }
        }

        string IUdManagerFormatInfo.Filter
        {
            get { return "*.c4b"; }
        }

        Guid IUdManagerFormatInfo.FormatIdentifier
        {
            get { return description; }
        }

        bool IUdManagerFormatInfo.Native
        {
            get { return false; }
        }

        #endregion
    }
}
