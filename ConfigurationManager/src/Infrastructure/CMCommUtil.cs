using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommonLib;
using CommonLib.Channels;
using ConfigurationManager.Model;

namespace ConfigurationManager.Infrastructure
{
    /// <summary>
    /// Tree helpers of the tool's pages.
    /// </summary>
    public static class CMCommUtil
    {
        public static ObservableCollection<EnhancedTreeViewItem> SortUnitListAsUnitModels(IEnumerable<BaseObj> units, EnhancedTreeViewItem parent,
            List<Type> types, Func<UnitModel, bool> isRoot)
        {
            return SortUnitListAsUnitModels(units, parent, types, isRoot, null, null, true);
        }

        /// <summary>
        /// Makes a node for each unit of the listed types and hangs it under its parent: a node of
        /// the same list, or parent itself when that is a unit node (a node already in a tree).
        /// Children are kept in the order orderBy gives (list order when null); a child whose key
        /// (keyOf, the UID when null) a sibling already has is left out. The roots returned are
        /// the nodes isRoot takes and, with orphanIsRoot, those whose parent is not in the list.
        /// </summary>
        public static ObservableCollection<EnhancedTreeViewItem> SortUnitListAsUnitModels(IEnumerable<BaseObj> units, EnhancedTreeViewItem parent,
            List<Type> types, Func<UnitModel, bool> isRoot, Func<UnitModel, object> orderBy, Func<UnitModel, object> keyOf, bool orphanIsRoot)
        {
            List<UnitModel> models = units.Where(u => types.Contains(u.GetType()))
                                          .Select(u => u is MediaGateway ? new MediaGatewayModel(u) : new UnitModel(u)).ToList();
            if (orderBy != null)
                models = models.OrderBy(orderBy).ToList();
            Dictionary<Guid, UnitModel> byUid = new Dictionary<Guid, UnitModel>();
            if (parent is UnitModel)
                byUid[parent.UID] = (UnitModel)parent;
            foreach (UnitModel model in models)
                byUid[model.UID] = model;

            ObservableCollection<EnhancedTreeViewItem> roots = new ObservableCollection<EnhancedTreeViewItem>();
            foreach (UnitModel model in models)
            {
                UnitModel parentModel = null;
                bool hasParent = model.ParentUuid != model.UID && byUid.TryGetValue(model.ParentUuid, out parentModel);
                if (hasParent)
                {
                    object key = (keyOf ?? (m => m.UID))(model);
                    if (!parentModel.Children.OfType<UnitModel>().Any(c => (keyOf ?? (m => m.UID))(c).Equals(key)))
                        parentModel.AddChild(model);
                }
                if (isRoot(model) || (orphanIsRoot && !hasParent))
                    roots.Add(model);
            }
            if (parent is UnitModel && isRoot((UnitModel)parent))
                roots.Add(parent);
            return roots;
        }

        /// <summary>
        /// Lists every node of the trees under its UID (a unit shown in two places has two).
        /// </summary>
        public static void GetLinearUnitModelsFromRootUnitModels(IEnumerable<EnhancedTreeViewItem> roots, ref ConcurrentDictionary<Guid, List<UnitModel>> linear)
        {
            foreach (UnitModel model in roots.OfType<UnitModel>())
            {
                List<UnitModel> list = linear.GetOrAdd(model.UID, uid => new List<UnitModel>());
                if (!list.Contains(model))
                    list.Add(model);
                GetLinearUnitModelsFromRootUnitModels(model.Children, ref linear);
            }
        }

        /// <summary>
        /// The first node of that UID, depth first; null when the trees hold none.
        /// </summary>
        public static UnitModel FindUnitModelByUID(IEnumerable<EnhancedTreeViewItem> roots, Guid uid)
        {
            if (roots == null)
                return null;
            foreach (EnhancedTreeViewItem item in roots)
            {
                UnitModel found = item is UnitModel && item.UID == uid ? (UnitModel)item : FindUnitModelByUID(item.Children, uid);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Every node below the site node (sites and channels), depth first.
        /// </summary>
        public static List<SiteTable.ChannelNode> GetAllChildrenFromASite(SiteTable.ChannelNode site)
        {
            List<SiteTable.ChannelNode> list = new List<SiteTable.ChannelNode>();
            if (site != null)
            {
                foreach (SiteTable.ChannelNode child in site.m_lstChild)
                {
                    list.Add(child);
                    list.AddRange(GetAllChildrenFromASite(child));
                }
            }
            return list;
        }

        /// <summary>
        /// Shows each node of the tree under the name the device-name option gives.
        /// </summary>
        public static void RefreshDeviceAndCameraName(UnitModel root)
        {
            root.RefreshName();
            foreach (UnitModel child in root.Children.OfType<UnitModel>())
                RefreshDeviceAndCameraName(child);
        }
    }
}
