/*
 * Builds a WinForms tree of device definitions from an XML stream. ConfigLoader parses the stream
 * into TTreeDeviceData items, and each item becomes a TreeNode that carries the item in its Tag
 * and an icon picked from the image list by device type. Items with ParentItemId 0 become roots,
 * and other items are attached under a root created earlier. The constructor then flattens the
 * tree into a read-only device list. SelectCustomNodes filters that list, GetNodeByType searches
 * it, and NodeList exposes the roots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Diagnostics.CodeAnalysis;

namespace ZalvaRel.Configuration
{
    /// <summary>
    /// Tree of device definitions loaded from an XML data stream.
    /// </summary>
    public sealed class ATS1000DeviceTreeDef
    {
        private readonly IEnumerable<TTreeDeviceData> deviceList;
        private readonly IEnumerable<TreeNode> treeNodeList;

        public ATS1000DeviceTreeDef(ILoaderContext loaderContext, Stream dataStream, ImageList imageList, GetTextDelegate getTextFunParam, Func<string, bool> isAuthorized)
        {
            // Falls back to -1 when the image list has no entry under the default key.
            int defaultIconIndex = imageList.Images.ContainsKey(Constants.IMAGE_LIST_TAG_DEFAULT) ? imageList.Images.IndexOfKey(Constants.IMAGE_LIST_TAG_DEFAULT) : -1;

            // Null delegates are replaced: text goes through Catalog.GetString and every item
            // counts as authorized.
            IEnumerable<TTreeDeviceData> list = new ConfigLoader(loaderContext, new XPathDocument(dataStream)).
                LoadDevices(getTextFunParam ?? (GetTextDelegate)(r => Catalog.GetString(r)), isAuthorized ?? (r => true));

            List<TreeNode> nodeList = new List<TreeNode>();

            foreach (TTreeDeviceData configItem in list)
            {
                TreeNode groupNode = new TreeNode(configItem.Caption);
                if (configItem.DevType == null)
                {
                    groupNode.ImageIndex = defaultIconIndex;
                    groupNode.SelectedImageIndex = defaultIconIndex;
                }
                else
                {
                    // A DevType with no matching image key leaves the node's image indexes unset.
                    if (imageList.Images.ContainsKey(configItem.DevType))
                    {
                        int iconIdx = imageList.Images.IndexOfKey(configItem.DevType);
                        groupNode.ImageIndex = iconIdx;
                        groupNode.SelectedImageIndex = iconIdx;
                    }
                }
                groupNode.Tag = configItem;
                if (configItem.ParentItemId == 0)
                {
                    nodeList.Add(groupNode);
                }
                else
                {
                    // Only nodeList, the roots, is searched, so a parent must be a root that came
                    // earlier in the list; otherwise the item is left out of both the tree and the
                    // device list.
                    var parent = nodeList.Find(r => ((TTreeDeviceData)r.Tag).ItemId == configItem.ParentItemId);
                    if (parent != null)
                    {
                        parent.Nodes.Add(groupNode);
                    }
                }
            }

            // Flattening puts each root's children before the root, e.g. root A with children A1,
            // A2 gives A1, A2, A; children are never more than one level deep.
            var tmpList = new List<TTreeDeviceData>();
            foreach (TreeNode node in nodeList)
            {
                foreach (TreeNode child in node.Nodes)
                {
                    tmpList.Add(child.Tag as TTreeDeviceData);
                }
                tmpList.Add(node.Tag as TTreeDeviceData);
            }

            deviceList = tmpList.AsReadOnly();
            treeNodeList = nodeList.AsReadOnly();
        }

        public IEnumerable<TreeNode> NodeList => treeNodeList;

        public IEnumerable<TTreeDeviceData> SelectCustomNodes(Predicate<TTreeDeviceData> accept)
        {
            // A null predicate returns the whole flattened list.
            return accept == null ? deviceList : deviceList.Where(r => accept(r));
        }

        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToUpper")]
        public TTreeDeviceData GetNodeByType(string type)
        {
            // Compares case-insensitively and returns the first match in flattened order, or null;
            // items without a DevType are skipped.
            return deviceList.FirstOrDefault(r => r.DevType != null && r.DevType.ToUpperInvariant() == type.ToUpperInvariant());
        }
    }
}
