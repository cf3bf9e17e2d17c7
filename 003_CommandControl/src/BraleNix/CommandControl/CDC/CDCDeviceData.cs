// Joined from ZENBEZA's CDCDeviceData (035) into BraleNix's namespace.
using BraleNix.Utilities;
using System;

namespace BraleNix.CommandControl.CDC
{
    /// <summary>
    /// Class for transfering CDC device data
    /// </summary>
    [Serializable()]
    internal sealed class CDCDeviceData : ICloneable
    {
        private ATSDevices _zenbezaDevice;
        private int _isID;
        private string _isName;
        private int _cdcver;
        /// <summary>
        /// Status starts at 0 until it is set.
        /// </summary>
        private byte _iscmdver = 0;
        /// <summary>
        /// The channel list may be null; nothing here creates it.
        /// </summary>
        private int[] _cdcver2;
        private bool _enabled;

        public CDCDeviceData()
        {
        }

        public ATSDevices GetDevice()
        {
            return _zenbezaDevice;
        }

        public void SetDevice(ATSDevices value)
        {
            _zenbezaDevice = value;
        }

        public int GetNumber()
        {
            return _isID;
        }

        public void SetNumber(int value)
        {
            _isID = value;
        }

        public string GetLabel()
        {
            return _isName;
        }

        public void SetLabel(string value)
        {
            _isName = value;
        }

        public int GetIndex()
        {
            return _cdcver;
        }

        public void SetIndex(int value)
        {
            _cdcver = value;
        }

        public byte GetStatus()
        {
            return _iscmdver;
        }

        public void SetStatus(byte value)
        {
            _iscmdver = value;
        }

        public int[] GetChannels()
        {
            return _cdcver2;
        }

        public void SetChannels(int[] value)
        {
            _cdcver2 = value;
        }

        public bool GetEnabled()
        {
            return _enabled;
        }

        public void SetEnabled(bool value)
        {
            _enabled = value;
        }

        // The names BraleNix's CDC command handler (CdcDeviceCommandHandler) reads the same
        // fields by: the device class, the sub-device (DGP) number, the ';'-separated index set,
        // the command, its byte parameter, the indexes and whether the command is sent in its
        // extended (block) form.
        public ATSDevices GetDeviceType()
        {
            return GetDevice();
        }

        public int GetSubDeviceId()
        {
            return GetNumber();
        }

        public string GetindexSet()
        {
            return GetLabel();
        }

        public int GetCommand()
        {
            return GetIndex();
        }

        public byte GetParam()
        {
            return GetStatus();
        }

        public int[] GetIndexes()
        {
            return GetChannels() ?? new int[0];
        }

        public bool IsBlock()
        {
            return GetEnabled();
        }

        /// <summary>
        /// A new instance gets every field copied one by one; a field added to the class needs a
        /// matching line here or clones will lose it.
        /// </summary>
        public Object Clone()
        {
            CDCDeviceData ndd = new CDCDeviceData();
            ndd.SetDevice(this.GetDevice());
            ndd.SetNumber(this.GetNumber());
            ndd.SetLabel(this.GetLabel());
            ndd.SetIndex(this.GetIndex());
            // The channel array is passed by reference, so the clone and the source share one
            // array, and changing an element in either changes both.
            ndd.SetChannels(this.GetChannels());
            ndd.SetStatus(this.GetStatus());
            ndd.SetEnabled(this.GetEnabled());
            return ndd;
        }
    }
}
