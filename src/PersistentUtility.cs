/*
 * Provides helpers for the authorization script functions. They resolve dotted property paths
 * against entity metadata and against live entities, and they map authorization relations to query
 * operator types. Paths are split on '.' and walked one segment at a time.
 */
using System;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Auth.Service;
using VALRELIO.Runtime.Metadata.Expression;
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.Metadata.Model;

namespace VALRELIO.Auth.ScriptFunctions
{
    internal static class PersistentUtility
    {
        /// <summary>
        /// A one-segment path returns that column directly. A path whose first segment is a link
        /// property loads the linked entity's metadata and returns the column named by the next
        /// segment, so at most one link is followed. A result that is not a column-mapping
        /// descriptor comes back as null.
        /// </summary>
        public static IColumnMappingPropertyDescriptor GetColumnMapDescriptor(IPersistentEntityInfo entityInfo, string propertyPath)
        {
            IPropertyInfo column = null;
            string[] propNames = propertyPath.Split(new char[] { '.' });
            for (int i = 0; i < propNames.Length; i++)
            {
                string propName = propNames[i];

                column = entityInfo[propName];
                if (propNames.Length == 1)
                {
                    return column as IColumnMappingPropertyDescriptor;
                }

                if (column is ILinkPropertyInfo)
                {
                    entityInfo = MetadataEngineFactory.Engine.GetObject<IPersistentEntityInfo>(column.DataType.FullTypeName);
                    column = entityInfo[propNames[i + 1]];
                    return column as IColumnMappingPropertyDescriptor;
                }
            }
            return column as IColumnMappingPropertyDescriptor;
        }

        /// <summary>
        /// Returns the value of the last segment read, moving into a segment's value whenever that
        /// value is itself an entity. For "Dept.Name", it reads Dept, moves into that entity, and
        /// returns its Name. A null entity gives null.
        /// </summary>
        public static object GetEntityValue(IEntity entity, string propertyPath)
        {
            object itemValue = null;
            string[] propNames = propertyPath.Split(new char[] { '.' });
            for (int i = 0; i < propNames.Length && entity != null; i++)
            {
                string propName = propNames[i];
                itemValue = entity[propName];
                if (itemValue is IEntity)
                {
                    entity = itemValue as IEntity;
                }
            }

            return itemValue;
        }

        /// <summary>
        /// Covers all nine relations, including Between, In and NotIn, which become their own
        /// operator types. Any other value throws NotSupportedException.
        /// </summary>
        public static OperatorType GetOperatorType(AuthConditionRelation op)
        {
            switch (op)
            {
                case AuthConditionRelation.GreatThan:
                    return OperatorType.GreatThan;

                case AuthConditionRelation.GreatThanEqual:
                    return OperatorType.GreatEqual;

                case AuthConditionRelation.In:
                    return OperatorType.In;

                case AuthConditionRelation.LessThan:
                    return OperatorType.LessThan;

                case AuthConditionRelation.LessThanEqual:
                    return OperatorType.LessEqual;

                case AuthConditionRelation.NotEqual:
                    return OperatorType.NotEqual;

                case AuthConditionRelation.NotIn:
                    return OperatorType.NotIn;

                case AuthConditionRelation.Equal:
                    return OperatorType.Equal;

                case AuthConditionRelation.Between:
                    return OperatorType.Between;

                default:
                    throw new NotSupportedException("不支持的操作符");
            }
        }


    }
}
