/*
 * Flattens KeyInfo entries into a list of KvDataDX nodes that form a tree through Id and ParentId:
 * category, an optional group, then key-value. CreateKeyInfoTree clears the three static lookups
 * and, for each entry, finds or creates its category, its group when DisplayGroup is not blank,
 * and its key-value node. Each new node is added to the list after its parent. The Create methods
 * take ids from static counters and record nodes in the lookups, so the Get methods see the nodes
 * of the latest build.
 */
using Export.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Export.Infrastructure
{
    public class KeyValueTreeNodesHelper
    {
        private const int ROOTINDEX = 0;
        /// <summary>
        /// Each node type has its own id range: categories from 1, groups from 10001, key-value
        /// nodes from 1000001. The counters are static and are not reset, so ids keep rising across
        /// calls to CreateKeyInfoTree.
        /// </summary>
        private static int nextCategoryIdx = 1;
        private static int nextGroupIdx = 10001;
        private static int nextVnameIdx = 1000001;

        /// <summary>
        /// Keyed by Category plus one display field; shared by all callers and cleared at the start
        /// of each CreateKeyInfoTree.
        /// </summary>
        private static Dictionary<string, KvDataDX> categoryNodesDict = new Dictionary<string, KvDataDX>();
        private static Dictionary<string, KvDataDX> groupNodesDict = new Dictionary<string, KvDataDX>();
        private static Dictionary<string, KvDataDX> keyvalueNodesDict = new Dictionary<string, KvDataDX>();

        public KeyValueTreeNodesHelper()
        {
        }

        public static ObservableCollection<KvDataDX> CreateKeyInfoTree(IEnumerable<KeyInfo> source)
        {
            // A null source gives null, not an empty list.
            if (source == null)
                return null;

            // clear current node lookups
            categoryNodesDict.Clear();
            groupNodesDict.Clear();
            keyvalueNodesDict.Clear();

            var treelist = new ObservableCollection<KvDataDX>();

            // Example on the first call: Category "C", DisplayCategory "Temp", DisplayGroup
            // "Zone", DisplayName "T1" yields category 1 (parent 0), group 10001 (parent 1) and
            // key-value 1000001 (parent 10001); a next entry differing only by DisplayName "T2"
            // finds both and adds just key-value 1000002 under 10001.
            foreach (KeyInfo keyInfo in source)
            {
                var categoryNode = GetCategoryNodeFromKeyInfo(keyInfo);
                var groupNode = GetGroupNodeFromKeyInfo(keyInfo);
                // When a key-value node is already found, the Category and DisplayName pair was
                // seen before, and no key-value node is added for this entry.
                var keyvalueNode = GetKeyValueNodeFromKeyInfo(keyInfo);

                if (categoryNode == null)
                {
                    categoryNode = CreateCategoryNode(keyInfo);
                    treelist.Add(categoryNode);

                    if (groupNode == null && !string.IsNullOrWhiteSpace(keyInfo.DisplayGroup))
                    {
                        groupNode = CreateGroupNode(keyInfo, categoryNode);
                        treelist.Add(groupNode);

                        if (keyvalueNode == null)
                        {
                            keyvalueNode = CreateKeyValueNode(keyInfo, groupNode);
                            treelist.Add(keyvalueNode);
                        }
                    }
                    else if (groupNode != null)
                    {
                        // Reached when an earlier entry with the same Category and DisplayGroup
                        // but another DisplayCategory created the group; the key-value node joins
                        // that group, so the new category gets no child from this entry.
                        if (keyvalueNode == null)
                        {
                            keyvalueNode = CreateKeyValueNode(keyInfo, groupNode);
                            treelist.Add(keyvalueNode);
                        }
                    }
                    else if (keyvalueNode == null)
                    {
                        // With a blank DisplayGroup the key-value node hangs directly under the
                        // category.
                        keyvalueNode = CreateKeyValueNode(keyInfo, categoryNode);
                        treelist.Add(keyvalueNode);
                    }
                }
                else if (groupNode == null && !string.IsNullOrWhiteSpace(keyInfo.DisplayGroup))
                {
                    groupNode = CreateGroupNode(keyInfo, categoryNode);
                    treelist.Add(groupNode);

                    if (keyvalueNode == null)
                    {
                        keyvalueNode = CreateKeyValueNode(keyInfo, groupNode);
                        treelist.Add(keyvalueNode);
                    }
                }
                else if (groupNode != null)
                {
                    if (keyvalueNode == null)
                    {
                        keyvalueNode = CreateKeyValueNode(keyInfo, groupNode);
                        treelist.Add(keyvalueNode);
                    }
                }
                else if (keyvalueNode == null)
                {
                    keyvalueNode = CreateKeyValueNode(keyInfo, categoryNode);
                    treelist.Add(keyvalueNode);
                }
            }

            return treelist;
        }

        /// <summary>
        /// Returns null when the latest CreateKeyInfoTree call made no node with this Category and
        /// DisplayName; the other two Get methods do the same for their keys.
        /// </summary>
        public static KvDataDX GetKeyValueNodeFromKeyInfo(KeyInfo keyInfo)
        {
            KvDataDX node = null;
            var dictKey = GetKeyvalueNodeDictionaryKey(keyInfo);
            keyvalueNodesDict.TryGetValue(dictKey, out node);

            return node;
        }

        public static KvDataDX GetGroupNodeFromKeyInfo(KeyInfo keyInfo)
        {
            KvDataDX node = null;
            var dictKey = GetGroupNodeDictionaryKey(keyInfo);
            groupNodesDict.TryGetValue(dictKey, out node);

            return node;
        }

        public static KvDataDX GetCategoryNodeFromKeyInfo(KeyInfo keyInfo)
        {
            KvDataDX node = null;
            var dictKey = GetCategoryNodeDictionaryKey(keyInfo);
            categoryNodesDict.TryGetValue(dictKey, out node);

            return node;
        }

        private static string GetCategoryNodeDictionaryKey(KeyInfo keyInfo)
        {
            return string.Format("{0};{1}", keyInfo.Category, keyInfo.DisplayCategory);
        }

        /// <summary>
        /// DisplayCategory is not part of this key, so one group node serves every entry with the
        /// same Category and DisplayGroup. Example: Category "C" and DisplayGroup "Zone" give
        /// "C;Zone".
        /// </summary>
        private static string GetGroupNodeDictionaryKey(KeyInfo keyInfo)
        {
            return string.Format("{0};{1}", keyInfo.Category, keyInfo.DisplayGroup);
        }

        private static string GetKeyvalueNodeDictionaryKey(KeyInfo keyInfo)
        {
            return string.Format("{0};{1}", keyInfo.Category, keyInfo.DisplayName);
        }

        private static KvDataDX CreateCategoryNode(KeyInfo keyInfo, KvDataDX parentNode = null)
        {
            var node = CreateKeyValueTreeNode(nextCategoryIdx++, KeyvalueTreeNodeType.CategoryNode, keyInfo, keyInfo.DisplayCategory, keyInfo.Category, parentNode);

            var dictKey = GetCategoryNodeDictionaryKey(keyInfo);
            categoryNodesDict[dictKey] = node;

            return node;
        }

        private static KvDataDX CreateGroupNode(KeyInfo keyInfo, KvDataDX parentNode = null)
        {
            var node = CreateKeyValueTreeNode(nextGroupIdx++, KeyvalueTreeNodeType.GroupNode, keyInfo, keyInfo.DisplayGroup, keyInfo.Category, parentNode);

            var dictKey = GetGroupNodeDictionaryKey(keyInfo);
            groupNodesDict[dictKey] = node;

            return node;
        }

        private static KvDataDX CreateKeyValueNode(KeyInfo keyInfo, KvDataDX parentNode = null)
        {
            var node = CreateKeyValueTreeNode(nextVnameIdx++, KeyvalueTreeNodeType.KeyvalueNode, keyInfo, keyInfo.DisplayName, keyInfo.Category, parentNode);

            // Only key-value nodes get the Advanced and NotAvailable flags; category and group
            // nodes keep the defaults.
            node.Advanced = keyInfo != null ? keyInfo.Advanced : false;
            node.NotAvailable = keyInfo != null ? keyInfo.NotAvailable : false;

            var dictKey = GetKeyvalueNodeDictionaryKey(keyInfo);
            keyvalueNodesDict[dictKey] = node;

            return node;
        }

        private static KvDataDX CreateKeyValueTreeNode(int id, KeyvalueTreeNodeType nodeType, KeyInfo keyInfo, string name, string category, KvDataDX parentNode = null)
        {
            // Categories are created without a parent, so they get ParentId 0 (ROOTINDEX), below
            // the start of every id range.
            int parentIdx = parentNode != null ? parentNode.Id : ROOTINDEX;

            return new KvDataDX(id, parentIdx, nodeType, name, category, keyInfo);
        }

    }
}
