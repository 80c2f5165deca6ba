/*
 * Builds OR filters over tree-shaped entities for the filter script engine. A node can match
 * itself by key, its descendants by a full-code prefix, or both, selected by the bits of
 * includeState. The full-code property is FullCode for types that derive from BaseTree, and
 * otherwise it is the property marked in the extend map. The nested variant takes its ids and full
 * codes from an AuthPartialFilter built by an earlier function, and it merges that filter's
 * property names into the result.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Runtime.Scripts;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Auth.Core;
namespace VALRELIO.Auth.ScriptFunctions
{
    [ScriptFunctions(new[] { FilterScriptEngine.FILTER_SCRIPT_ENGINE })]
    public static class GenericTreeScriptFunctions
    {
        private const string TREE_PROPERTY_KEY = "TreePropertyKey";

        private const string TREE_VALUE_KEY = "FullCode";

        [Script("GetTreeFilter")]
        public static PartialFilter GetTreeFilter(string metadataName, string seperator, string idStr, int includeState, string fullCodeStr)
        {
            if (metadataName.Equals("VALRELIO.Org.Dept"))
            {
                seperator = "/";
            }
            List<string> propertyList = new List<string>();
            // idStr and fullCodeStr are comma-separated lists. Each id must parse as a long, or
            // long.Parse throws.
            string[] idArr = idStr.Split(',');
            string[] fullCodeArr = fullCodeStr.Split(',');

            IPersistentEntityInfo persistentEntity = MetadataEngineFactory.Engine.GetObject<IPersistentEntityInfo>(metadataName);

            GroupFilter gFilter = Filter.Group(GroupFilterType.Or);
            // Bit 1 adds the nodes themselves and bit 2 adds their descendants, so 3 selects both
            // and 0 adds no conditions.
            bool withSelf = (includeState & 1) != 0;
            bool withChildren = (includeState & 2) != 0;
            for (int i = 0; i < idArr.Length; i++)
            {
                long self = long.Parse(idArr[i]);
                if (withSelf)
                {
                    string eKey = "$." + persistentEntity.EntityKey.PropertyName;
                    gFilter.AddFilter(Filter.Equal(eKey, self));
                    propertyList.Add(eKey);
                }
            }

            IPersistentEntityInfo baseTree = MetadataEngineFactory.Engine.GetObject<IPersistentEntityInfo>("VALRELIO.Runtime.Metadata.BaseTree");
            string propertyName = null;

            // Entities derived from BaseTree use FullCode directly. Other entities must mark a
            // property with TreePropertyKey = FullCode, or a metadata exception is thrown.
            if (baseTree.IsAssignableFrom(persistentEntity))
            {
                propertyName = TREE_VALUE_KEY;
            }
            else
            {
                IPropertyInfo treeProperty = persistentEntity.FindByExtendMap(TREE_PROPERTY_KEY, TREE_VALUE_KEY);
                if (treeProperty == null)
                {
                    throw new VALRELIOMetadataException("000015$CAN_NOT_FIND_PROPERTY_BY_EXTEND_DATA", new object[] { TREE_PROPERTY_KEY, "null" });
                }
                propertyName = treeProperty.Name;
            }

            if (withChildren)
            {
                foreach (string fullCode in fullCodeArr)
                {
                    string path = "$." + propertyName;
                    // A prefix match on the full code plus the separator matches descendants only.
                    // With "a/b" and "/", the pattern matches "a/b/c" but neither "a/b" nor
                    // "a/bc".
                    gFilter.AddFilter(Filter.Like(path, fullCode + seperator, null, MatchMode.Front));
                    propertyList.Add(path);
                }
            }

            PartialFilter pf = new PartialFilter(gFilter);
            pf.PropertyNames.AddRange(propertyList);

            return pf;
        }

        [Script("GetTreeFilterWithNestedFunction")]
        public static PartialFilter GetTreeFilterWithNestedFunction(string metadataName, string seperator, AuthPartialFilter pFilter, int includeState, String fullCodeStr)
        {
            List<String> propertyList = new List<string>(pFilter.PropertyNames);
            if (pFilter.ToFilter() != null && !string.IsNullOrEmpty(pFilter.FullCodes))
            {
                PartialFilter filter = GetTreeFilter(metadataName, seperator, pFilter.Keys, includeState, pFilter.FullCodes);
                filter.PropertyNames.AddRange(propertyList);
                return filter;
            }
            else
            {
                // With no ids or full codes, the fixed value "-9999" is passed as both the id and
                // the full code.
                PartialFilter emptyFilter = GetTreeFilter(metadataName, seperator, "-9999", includeState, "-9999");
                emptyFilter.PropertyNames.AddRange(propertyList);
                return emptyFilter;
            }
        }
    }
}
