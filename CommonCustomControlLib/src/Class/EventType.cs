/*
 * Builds a two-level event-type filter tree inside a CustomScrollTree and saves or restores each
 * node's check state in an INI section. InsertCustomTreeNode clears the tree and adds two roots.
 * It fills them from a fixed list of LOG_TYPE values looked up in the DataCenter event table, then
 * calls InsertChildNode for each unit type to add entries under existing second-root children.
 * MakeNode and MakeNodeEx create nodes whose Tag is a CustomTreeView.NodeInfo and whose Name is
 * the key used by Nodes.Find and by the INI keys. SaveNodeCheckStatus and LoadNodeCheckStatus walk
 * the built tree recursively.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using CommonLib;
using CommonCustomControlLib.CustomControls.Event;
using CommonLib.Channels;
using CommonLib.Control;
using System.Linq;

namespace CommonCustomControlLib.Class
{
    public class EventType
    {
        public static void InsertCustomTreeNode(ref CustomScrollTree TempScrollTree)
        {
            if (TempScrollTree.treeView.Nodes.Count > 0)
                TempScrollTree.treeView.Nodes.Clear();

            // The names and arrType are paired by index, so both arrays must keep the same order.
            string[] strArrNodeName = { "SSM", "MAIN_DEVICE" };

            CustomTreeView.NODETYPE[] arrType = new CustomTreeView.NODETYPE[]{CustomTreeView.NODETYPE.TSM,
                                                                            CustomTreeView.NODETYPE.EVENT_TYPE_DEVICE};

            int nNodeCnt = 0;
            for (nNodeCnt = 0; nNodeCnt < strArrNodeName.Length; nNodeCnt++)
            {
                TreeNode node = MakeNode(strArrNodeName[nNodeCnt], arrType[nNodeCnt]);
                TempScrollTree.treeView.Nodes.Add(node);
                TempScrollTree.treeView.Nodes[nNodeCnt].Checked = true;
            }

            LOG_TYPE[] arrType1 = null;
            // The first three entries become children of root 0 and the rest children of root 1,
            // so inserting an entry before index 3 moves that split (see the nCnt < 3 test below).
            arrType1 = new LOG_TYPE[] { LOG_TYPE.PRODUCT_SSM_START_DONE,
                                        LOG_TYPE.EVT_TYPE_PRODUCT_VCA_ENGINE_EXIT,
                                        LOG_TYPE.MA_PRODUCT_CHANNEL_ERROR,
                                        LOG_TYPE.PRODUCT_CAMERA_CONNECTED,
                                        LOG_TYPE.PRODUCT_CAMERA_DISCONNECTED,
                                        LOG_TYPE.MA_PRODUCT_SSM_PERIODIC_STATUS,
                                        LOG_TYPE.PRODUCT_SSM_PERIODIC_STATUS,
                                        LOG_TYPE.NOT_ENOUGH_FREE_SPACE};

            // License-gated types are appended after the base list, so they always land under root
            // 1.
            if (LicenseHandler.CheckActivation(LICENSE_CAP.CAP_ALBUM))
            {
                LOG_TYPE[] arrType1EX = { LOG_TYPE.FR_SET,
                                        LOG_TYPE.FR_USER_ERROR,
                                        LOG_TYPE.FR_ERROR,};
                arrType1 = arrType1.Concat(arrType1EX).ToArray();
            }
            if (LicenseHandler.CheckActivation(LICENSE_CAP.CAP_CHEMICAL))
            {
                LOG_TYPE[] arrType1EX = { LOG_TYPE.CHEMICAL_ERROR
                                        };
                arrType1 = arrType1.Concat(arrType1EX).ToArray();

            }
            for (int nCnt = 0; nCnt < arrType1.Length; nCnt++)
            {
                EventInfo evtType = DataCenter.GetInstance().EvtTable.Get((LOG_TYPE)arrType1[nCnt]);
                TreeNode childnode = MakeNodeEx(evtType.m_strName, evtType.m_nLogType, TempScrollTree.treeView.GetNodeType(evtType.m_nLogType));

                // Example with the eight base types: indices 0 to 2 go under Nodes[0], and indices
                // 3 to 7 become Nodes[1].Nodes[0..4], which is why the child to check is nCnt - 3.
                if (nCnt < 3)
                {
                    TempScrollTree.treeView.Nodes[0].Nodes.Add(childnode);
                    TempScrollTree.treeView.Nodes[0].Nodes[nCnt].Checked = true;
                }
                else
                {
                    TempScrollTree.treeView.Nodes[1].Nodes.Add(childnode);
                    TempScrollTree.treeView.Nodes[1].Nodes[nCnt - 3].Checked = true;
                }

            }

            // The unit type at position nCnt fills the existing node Nodes[1].Nodes[nCnt + 1].
            // With the base list, the first unit type's entries go under the
            // PRODUCT_CAMERA_DISCONNECTED node and the fourth's under NOT_ENOUGH_FREE_SPACE.
            // Reordering either list changes these pairings.
            UNIT_TYPE[] arrUnType = { UNIT_TYPE.UN_ENGINE_VCA_LOG_AREA,
                                    UNIT_TYPE.UN_ENGINE_VCA_LOG_VFD,
                                    UNIT_TYPE.UN_ENGINE_VCA_LOG_LINE,
                                    UNIT_TYPE.UN_ENGINE_VCA_LOG_TRIPWIRE,
                                     };

            // This tests the same license as the block that appends FR_SET. So whenever the fifth
            // unit type is present, its target Nodes[1].Nodes[5] (FR_SET) exists as well.
            if (LicenseHandler.CheckActivation(LICENSE_CAP.CAP_ALBUM))
            {
                UNIT_TYPE[] arrUnTypeEx = { UNIT_TYPE.UN_CHEMICAL_ERROR };
                arrUnType = arrUnType.Concat(arrUnTypeEx).ToArray();
            }

            for (int nCnt = 0; nCnt < arrUnType.Length; nCnt++)
            {
                InsertChildNode(arrUnType[nCnt], nCnt + 1, ref TempScrollTree);
            }

            //CAM_LOST 그룹 포함 시킴
            TreeNode[] node1 = TempScrollTree.treeView.Nodes.Find(LOG_TYPE.PRODUCT_CAMERA_CONNECTED.ToString(), true);
            // Find searches every level by Name, which MakeNodeEx sets to the LOG_TYPE text.
            // Camera-lost and time-move entries go under the first match and are skipped when the
            // event table has no entry for them.
            if (node1 != null && node1.Length > 0)
            {
                // 영상상실
                EventInfo evtType = DataCenter.GetInstance().EvtTable.Get(LOG_TYPE.PRODUCT_CAM_LOST);
                TreeNode childnode = null;
                if (evtType != null)
                {
                    childnode = MakeNodeEx(evtType.m_strName, evtType.m_nLogType, TempScrollTree.treeView.GetNodeType(evtType.m_nLogType));
                    node1[0].Nodes.Add(childnode);
                    childnode.Checked = true;
                }

                // 시간 이동
                evtType = DataCenter.GetInstance().EvtTable.Get(LOG_TYPE.PRODUCT_TIME_MOVE_CHNAGED);
                if (evtType != null)
                {
                    childnode = MakeNodeEx(evtType.m_strName, evtType.m_nLogType, TempScrollTree.treeView.GetNodeType(evtType.m_nLogType));
                    node1[0].Nodes.Add(childnode);
                    childnode.Checked = true;
                }
            }

            // Runs after every node has been added, so it sees the final tree.
            TempScrollTree.ChangeTreeSize();



        }

        /// <summary>
        /// Adds one unit type's event-table entries under Nodes[1].Nodes[nNodeIndex]. nCnt counts
        /// only displayable entries. While it is 0, entries are never added themselves; if one of
        /// them is PRODUCT_CAMERA_DISCONNECTED, it creates a CAMERA_SYSTEM group node. Later
        /// displayable entries are filtered by license, and MA_PRODUCT_CAM_LOST is redirected into
        /// the CAMERA_SYSTEM group.
        /// </summary>
        public static void InsertChildNode(UNIT_TYPE unitType, int nNodeIndex, ref CustomScrollTree TempScrollTree)
        {
            List<EventInfo> listEvtType = DataCenter.GetInstance().EvtTable.GetList(unitType);

            int nCnt = 0;
            foreach (EventInfo evtType in listEvtType)
            {
                // The two number-plate recognition types are shown even when m_bDisplay is false.
                bool display = evtType.m_bDisplay || evtType.m_nLogType == LOG_TYPE.CHH_NUMBER_PLATE_RECOGNITION || evtType.m_nLogType == LOG_TYPE.BOX_NUMBER_PLATE_RECOGNITION;

                if (nCnt != 0)
                {
                    //우선 라이센스 관련 안보여줌
                    if (display)
                    {
                        if (EventViewerEventMap.IsAgentViEventType(evtType.m_nLogType))
                        {
                            // Agent VI types need the album license, and IOEVENT_USB_NOTIFY is
                            // never shown. The continue also skips the nCnt increment.
                            if (LicenseHandler.CheckActivation(LICENSE_CAP.CAP_ALBUM) == false || (evtType.m_nLogType == LOG_TYPE.IOEVENT_USB_NOTIFY))
                                continue;
                        }

                        if (evtType.m_nLogType == LOG_TYPE.MA_PRODUCT_CAM_LOST)
                        {
                            TreeNode camLostNode = MakeNodeEx(evtType.m_strName, evtType.m_nLogType, TempScrollTree.treeView.GetNodeType(evtType.m_nLogType));
                            TreeNode[] arrNode = TempScrollTree.treeView.Nodes.Find("CAMERA_SYSTEM", true);

                            // When no CAMERA_SYSTEM group exists anywhere in the tree, the
                            // cam-lost node is not added at all.
                            if (arrNode != null && arrNode.Length > 0)
                            {
                                arrNode[0].Nodes.Add(camLostNode);
                                camLostNode.Checked = true;
                                continue;
                            }
                        }
                        else
                        {
                            TreeNode childnode = MakeNodeEx(evtType.m_strName, evtType.m_nLogType, TempScrollTree.treeView.GetNodeType(evtType.m_nLogType));

                            TempScrollTree.treeView.Nodes[1].Nodes[nNodeIndex].Nodes.Add(childnode);
                            childnode.Checked = true;
                        }
                    }
                }
                else
                {
                    //01 시스템 에러
                    if (evtType.m_nLogType == LOG_TYPE.PRODUCT_CAMERA_DISCONNECTED)
                    {
                        TreeNode groupnode = MakeNode("CAMERA_SYSTEM", CustomTreeView.NODETYPE.CAMERA_SYSTEM);

                        TempScrollTree.treeView.Nodes[1].Nodes[nNodeIndex].Nodes.Add(groupnode);
                        // nCnt is 0 here, so this checks the new group node when the unit node had
                        // no children before.
                        TempScrollTree.treeView.Nodes[1].Nodes[nNodeIndex].Nodes[nCnt].Checked = true;

                    }
                }

                if (display)
                    nCnt++;

            }
        }

        /// <summary>
        /// Builds a leaf node for a log type. Name and NodeInfo.tag are the enum name, which
        /// Nodes.Find and the INI keys match on, and UID is the enum's numeric value as text. Only
        /// FR_ERROR gets the DOOR subtype.
        /// </summary>
        public static TreeNode MakeNodeEx(string NodeName, LOG_TYPE logType, CustomTreeView.NODETYPE NodeType)
        {
            TreeNode node = new TreeNode();

            CustomTreeView.NodeInfo Info = new CustomTreeView.NodeInfo();

            Info.NodeStatus = CustomTreeView.NODESTATUS.CONNECT;
            Info.NodeOvered = false;

            if (logType == LOG_TYPE.FR_ERROR)
            {
                Info.NodeSubType = CustomTreeView.NODESUBTYPE.DOOR;
            }

            Info.NodeType = NodeType;
            Info.tag = logType.ToString();
            Info.nType = logType;
            Info.UID = ((uint)logType).ToString();

            node.Text = NodeName;
            node.Tag = Info;

            node.Name = logType.ToString();


            return node;
        }
        /// <summary>
        /// Builds a group node whose Name, Text and tag are all NodeName. Only the name
        /// CAMERA_SYSTEM also gets an nType (MA_PRODUCT_CAMERA_SYSTEM_ERROR).
        /// </summary>
        public static TreeNode MakeNode(string NodeName, CustomTreeView.NODETYPE NodeType)
        {
            TreeNode node = new TreeNode();

            CustomTreeView.NodeInfo Info = new CustomTreeView.NodeInfo();

            Info.NodeStatus = CustomTreeView.NODESTATUS.CONNECT;
            Info.NodeOvered = false;

            if (NodeName == "CAMERA_SYSTEM")
            {
                Info.nType = LOG_TYPE.MA_PRODUCT_CAMERA_SYSTEM_ERROR;
            }

            Info.NodeType = NodeType;
            Info.tag = NodeName;

            node.Text = NodeName;
            node.Tag = Info;

            node.Name = NodeName;
            return node;
        }

        /// <summary>
        /// Writes every node's check state, 1 or 0, into the INI section named mantype under the
        /// key mantype_NodeName. For example, mantype "A" and node FR_SET give key "A_FR_SET".
        /// Children are written before their parent, and nodes that share a Name share one key, so
        /// the last one written wins.
        /// </summary>
        public static void SaveNodeCheckStatus(ref CustomScrollTree TempScrollTree, string mantype)
        {
            for (int i = 0; i < TempScrollTree.treeView.Nodes.Count; i++)
            {
                SaveChildTreeNodeCheckStatus(TempScrollTree.treeView.Nodes[i], mantype);
            }
        }

        static void SaveChildTreeNodeCheckStatus(TreeNode node, string strManType)
        {
            foreach (TreeNode childNode in node.Nodes)
            {
                SaveChildTreeNodeCheckStatus(childNode, strManType);
            }
            int nCheck = node.Checked ? 1 : 0;
            UI_INI_CONFIG.SetIniValue(strManType, string.Format("{0}_{1}", strManType, node.Name), nCheck.ToString());
        }

        public static void LoadNodeCheckStatus(ref CustomScrollTree TempScrollTree, string mantype)
        {
            for (int i = 0; i < TempScrollTree.treeView.Nodes.Count; i++)
            {
                ChildTreeNodeCheck(TempScrollTree.treeView.Nodes[i], mantype);
            }
        }
        /// <summary>
        /// Reads the keys SaveNodeCheckStatus writes. An empty value or "1" checks the node; "0" or
        /// any other value leaves it unchecked. A parent is set before its children.
        /// </summary>
        static void ChildTreeNodeCheck(TreeNode node, string strManType)
        {
            string Checked = UI_INI_CONFIG.GetInitValue(strManType, string.Format("{0}_{1}", strManType, node.Name));

            bool isChecked = false;
            if (Checked == "" || Checked == "1")
                isChecked = true;
            else if (Checked == "0")
                isChecked = false;

            node.Checked = isChecked;

            foreach (TreeNode childnode in node.Nodes)
            {
                ChildTreeNodeCheck(childnode, strManType);
            }
        }
    }
}
