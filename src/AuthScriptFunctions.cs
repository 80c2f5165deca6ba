/*
 * Checks at runtime whether a value on an entity meets a permission condition, by building a short
 * expression and running it in the filter script engine. CheckPermissionForScript reads the value
 * through PersistentUtility.GetEntityValue and turns the operator into either an infix comparison
 * or a call to the In, NotIn or Between functions. Those functions are also exposed to the engine
 * through their Script attributes, so the generated script calls back into this class. The engine
 * gets the operands as context parameters and not as text in the script.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Scripts;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Scripts.Hosting;
using VALRELIO.Runtime.DataObject;
using VALRELIO.Auth.Service;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Query;
using System.Collections;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.Biz.Core;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Metadata.Expression;
using VALRELIO.Runtime.Metadata.Model;
using System.Xml.Serialization;
using VALRELIO.Runtime.Metadata.Engine.Interface;



namespace VALRELIO.Auth.ScriptFunctions
{
    [ScriptFunctions(new[] { FilterScriptEngine.FILTER_SCRIPT_ENGINE })]
    public static class AuthScriptFunctions
    {
        // One logger shared by every call. It records each generated script together with its
        // property path.
        private static IGTPLog logger = VALRELIOLogManager.GetLogger(typeof(AuthScriptFunctions));

        // The result is the engine's answer cast to bool. A missing value passes the check, and a
        // value that is a list throws an exception.
        [Script("checkPermission")]
        public static bool CheckPermissionForScript(IEntity entity, string propertyPath, AuthConditionRelation op, object value)
        {
            object itemValue = PersistentUtility.GetEntityValue(entity, propertyPath);

            // If the value is null, the condition is not evaluated and the call grants access.
            if (itemValue == null)
            {
                return true;
            }

            // A value that is a collection cannot be compared with a single operand, so the call
            // reports an authorization data error naming the entity type and the path.
            if (itemValue is IList)
            {
                throw new VALRELIOServiceException("000016$AUTHORIZE_DATA_ERROR", new object[] { entity.GetTypeName(), propertyPath });
            }

            IScriptEngine engine = ScriptEngineManager.Manager.GetScriptEngine(FilterScriptEngine.FILTER_SCRIPT_ENGINE, true);
            IScriptContext context = ScriptEngineManager.Manager.CreateContext();
            context.SetParameter("newValue", itemValue);
            context.SetParameter("value", value);

            string script = null;
            // Between, In and NotIn become function calls, for example "In(newValue, value)".
            // Every other operator becomes an infix expression, so GreatThan gives "newValue  >
            // value".
            switch (op)
            {
                case AuthConditionRelation.Between:
                case AuthConditionRelation.In:
                case AuthConditionRelation.NotIn:
                    script = op.ToString() + "(newValue, value)";
                    break;

                default:
                    script = "newValue " + GetOperatorString(op) + " value";
                    break;
            }

            logger.WriteTraceLog(LogLevel.Info, script + "// " + propertyPath);

            return (bool)engine.Run(context, script);
        }

        // Maps only the six comparison relations. Between, In and NotIn are handled by the caller
        // before this method is reached, and any other value throws NotSupportedException.
        private static string GetOperatorString(AuthConditionRelation op)
        {
            switch (op)
            {
                case AuthConditionRelation.GreatThan:
                    return " > ";

                case AuthConditionRelation.GreatThanEqual:
                    return " >= ";

                case AuthConditionRelation.LessThan:
                    return " < ";

                case AuthConditionRelation.LessThanEqual:
                    return " <= ";

                case AuthConditionRelation.NotEqual:
                    return " != ";

                case AuthConditionRelation.Equal:
                    return " == ";

                default:
                    throw new NotSupportedException("不支持的操作符");
            }
        }

        // Converts the script operand into something comparable with one array element. An entity
        // is replaced by the value of its key, and anything else is converted to the element's
        // runtime type.
        private static object getEntityValue(object value, object itemValue)
        {
            if (value is IEntity)
            {
                return ((IEntity)value).GetEntityKey().Value;
            }
            else
            {
                return Convert.ChangeType(value, itemValue.GetType());
            }
        }

        // Finds a match by converting the value to each element's type and testing with that
        // element's Equals. For example, a string "5" against a long element 5 becomes 5L and
        // matches.
        [Script("In")]
        public static bool In(object value, Array array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                object itemValue = array.GetValue(i);
                if (itemValue.Equals(getEntityValue(value, itemValue)))
                {
                    return true;
                }
            }
            return false;
        }

        [Script("NotIn")]
        public static bool NotIn(object value, Array array)
        {
            return !In(value, array);
        }

        // Inclusive range check that reads only the first two array elements as the minimum and
        // the maximum. The value must implement IComparable.
        [Script("Between")]
        public static bool Between(object value, object[] array)
        {
            IComparable itemValue = (IComparable)value;
            object minValue = array[0];
            object maxValue = array[1];
            if (itemValue.CompareTo(minValue) >= 0 && itemValue.CompareTo(maxValue) <= 0)
            {
                return true;
            }
            return false;
        }
    }
}
