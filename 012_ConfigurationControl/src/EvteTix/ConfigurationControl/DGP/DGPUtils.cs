/*
 * Static helpers for DGP screens: one builds a DGPItemList sized by device subtype and initializes
 * its grid, and one turns a string into an SQL literal.
 */
using System;
using System.Data;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;


namespace EvteTix.ConfigurationControl.DGP
{
    public static class DGPUtils
    {
        public static DGPItemList GetDGPDetailsPropBuilder(IUdFailureLog failureLog, DGPType dgpType,DGPDeviceType DGPSubType,int dgpId, IDbCommand dbComm
            , XmlPropertyParser propParser, TypeMaker typeMaker,int panelId,TypeEditorClass typeEditorsParam)
        {
            // The slot count is resolved before the list is built, so an unsupported subtype
            // throws NotSupportedException and creates nothing.
            var items = new DGPItemList(failureLog, dgpType, DGPSubType,dgpId, DGPUtils.GetDGPItemsNum(dgpType, DGPSubType), dbComm
                , propParser, typeMaker,panelId, typeEditorsParam);
            items.InitDataGrid();
            return items;
        }

 
        /// <summary>
        /// Null or empty gives the bare keyword NULL; otherwise quotes are doubled and the text
        /// wrapped, so ab'c becomes 'ab''c'.
        /// </summary>
        public static string ModifyStringValueToDB(string resValue)
            {
                // Manage STRING values
                if ((resValue == null) || (resValue.Length == 0))
                    resValue = "NULL";
                else
                    resValue = string.Format(@"'{0}'", resValue.Replace("'", "''"));
                return resValue;
            }

        private static int GetDGPItemsNum(DGPType dgpType, DGPDeviceType DGPSubType)
        {
            // Only the subtype decides: zones and macro logic get 32 slots, fobs 16.
            switch (DGPSubType)
            {
                case DGPDeviceType.DGPZone:
                    return 32;
                case DGPDeviceType.DGPFob:
                    return 16;
                case DGPDeviceType.DGPMacroLogic:
                    return 32;
                default:
                    throw new NotSupportedException();
            }
        }
    }

}
