/*
 * Keeps the cellular-data reminder setting in the RemindInfo node of the local config XML, and
 * decides from it whether a prompt is due. The Update methods build a RemindInfo element with a
 * RemindType and a RemindTime of 0. Two of them also add FirstShellTile and FirstSkip flags, and
 * each passes the element to its matching LocalFileHelper writer. The getters read the same node
 * back and fall back to defaults when the config or the node is absent. IsRemindGSM also reads and
 * clears the shared App.IsReminded flag, which callers set to true after they have shown a prompt.
 */
using VelveNix.Library.Helper;
using System.Xml.Linq;

namespace VelveNix.Helper
{
    public class NetworkCheck
    {
        /// <summary>
        /// Puts the setting back to the EveryTime default through the first writer.
        /// </summary>
        public static void ResetNotifyRemindType()
        {
            UpdateNotifyRemindType(NetworkHelper.Remind_EveryTime);
        }

        public static void UpdateNotifyRemindType(string remindType)
        {
            LocalFileHelper.UpdateConfigNode(new XElement("RemindInfo",
                                                        new XElement("RemindType", remindType),
                                                        new XElement("RemindTime", 0)));
        }

        /// <summary>
        /// Unlike UpdateNotifyRemindType, this also stores FirstShellTile as False and FirstSkip as
        /// True, and it goes through the second writer.
        /// </summary>
        public static void UpdateNotifyRemindType2(string remindType)
        {
            LocalFileHelper.UpdateConfigNode2(new XElement("RemindInfo",
                                                        new XElement("RemindType", remindType),
                                                        new XElement("RemindTime", 0),
                                                        new XElement("FirstShellTile", "False"),
                                                        new XElement("FirstSkip", "True")
                                                        ));
        }

        public static void UpdateNotifyRemindType3(string remindType)
        {
            LocalFileHelper.UpdateConfigNode3(new XElement("RemindInfo",
                                                        new XElement("RemindType", remindType),
                                                        new XElement("RemindTime", 0),
                                                        new XElement("FirstShellTile", "True")));
        }

        /// <summary>
        /// Returns true when a cellular prompt is due. Wi-Fi, Ethernet and no network never prompt.
        /// Otherwise a missing config prompts, and a missing RemindInfo is reset to EveryTime and
        /// prompts. EveryTime prompts. Never clears App.IsReminded and does not prompt. Once
        /// returns App.IsReminded as it stands. Any other value clears the flag and prompts.
        /// </summary>
        public static bool IsRemindGSM(string networkType)
        {
            if (networkType == NetworkHelper.WiFi||networkType==NetworkHelper.ETHERNET)
            {
                return false;
            }
            else if (networkType == NetworkHelper.NONET)
            {
                return false;
            }
            else
            {
                System.Xml.Linq.XElement node = Library.Helper.LocalFileHelper.GetConfigXml();
                if (node == null) return true;
                var remindInfoNode = node.Element("RemindInfo");
                if (remindInfoNode == null)
                {
                    ResetNotifyRemindType();
                    return true;
                }
                // RemindType is assumed to exist whenever RemindInfo does; if it is missing,
                // reading Value throws.
                var remindTypeNode = remindInfoNode.Element("RemindType");
                if (remindTypeNode.Value == NetworkHelper.Remind_EveryTime)
                {
                    return true;
                }
                else if (remindTypeNode.Value == NetworkHelper.Remind_Never)
                {
                    App.IsReminded = false;
                    return false;
                }
                else if (remindTypeNode.Value == NetworkHelper.Remind_Once)
                {
                    if (App.IsReminded)
                        return true;
                    else
                        return false;
                }
                else
                {
                    App.IsReminded = false;
                    return true;
                }
            }
        }

        /// <summary>
        /// Each missing level (config, RemindInfo, RemindType) yields EveryTime, so callers always
        /// get a value.
        /// </summary>
        public static string GetRemindType()
        {
            System.Xml.Linq.XElement node = Library.Helper.LocalFileHelper.GetConfigXml();
            if (node == null) return NetworkHelper.Remind_EveryTime;
            if (node.Element("RemindInfo") != null)
            {
                if (node.Element("RemindInfo").Element("RemindType") != null)
                {
                    return node.Element("RemindInfo").Element("RemindType").Value;
                }
                else
                {
                    return NetworkHelper.Remind_EveryTime;
                }
            }
            else
            {
                return NetworkHelper.Remind_EveryTime;
            }
        }

        /// <summary>
        /// Only the exact text True counts. A missing config or RemindInfo gives false, but a
        /// RemindInfo without a FirstSkip child throws when Value is read.
        /// </summary>
        public static bool GetFirstSkip()
        {
            System.Xml.Linq.XElement node = Library.Helper.LocalFileHelper.GetConfigXml();
            if (node == null) return false;
            if (node.Element("RemindInfo") != null)
            {
                if (node.Element("RemindInfo").Element("FirstSkip").Value == "True")
                    return true;
                return false;
            }
            else
            {
                return false;
            }
            
        }

        /// <summary>
        /// Follows the same rules as GetFirstSkip, applied to the FirstShellTile child.
        /// </summary>
        public static bool GetFirstShellTile()
        {
            System.Xml.Linq.XElement node = Library.Helper.LocalFileHelper.GetConfigXml();
            if (node == null) return false;
            if (node.Element("RemindInfo") != null)
            {
                if (node.Element("RemindInfo").Element("FirstShellTile").Value == "True")
                    return true;
                return false;
            }
            else
            {
                return false;
            }
        }
    }
}
