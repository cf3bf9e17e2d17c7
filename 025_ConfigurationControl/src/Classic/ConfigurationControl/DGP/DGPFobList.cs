using Classic.Config;
using System.Data;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// The fob list of a wireless DGP (DGPUtils.Get1230FobPropBuilder): the base list of its items, captioned as fobs.
/// Its own class is not in the tree.
/// </summary>
internal class DGPFobList : DGPBaseItemList
{
    public DGPFobList(IUdFailureLog failureLog, DGPItemData data, IDbCommand dbComm, XmlPropertyParser prsParser, TypeMaker typeMaker, TypeEditorClass needPopup)
        : base(failureLog, data, dbComm, prsParser, typeMaker, SetCaption, needPopup)
    {
    }

    private static string SetCaption(string text)
    {
        return CultureResources.GetString("DGP_Fob") + " [" + text;
    }
}
