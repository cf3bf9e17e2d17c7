/*
 * Holds one user record: a 64-bit id, description, disabled flag, card size and card value.
 */
using System;

namespace UdPluginApi.Utilities.C4
{
    public class UdC4UserData
    {
        public Int64 Id { get; set; }
        public string Description { get; set; }
        public bool Disabled { get; set; }
        public int CardSize { get; set; }
        public string CardValue { get; set; }
    }
}
