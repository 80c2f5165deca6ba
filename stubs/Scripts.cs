// Stand-in for the platform's script runtime: the function attributes, the engine manager and the
// filter script engine, which hands each script on to NCalc.
using System.Collections;
using System.Globalization;
using System.Reflection;
using NCalc;
using VALRELIO.Runtime.Biz.Scripts;
using VALRELIO.Runtime.Scripts.Hosting;

namespace VALRELIO.Runtime.Scripts
{
    // Marks a class of script functions for the named engines; no name means every engine.
    [AttributeUsage(AttributeTargets.Class)]
    public class ScriptFunctionsAttribute : Attribute
    {
        public ScriptFunctionsAttribute(params string[] engines)
        {
            Engines = engines;
        }

        public string[] Engines { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ScriptAttribute : Attribute
    {
        public ScriptAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class FilterScriptEngine : IScriptEngine
    {
        public const string FILTER_SCRIPT_ENGINE = "FilterScriptEngine";

        // Integer literals are long, the platform's key type. Context parameters go in as they are.
        public object Run(IScriptContext context, string script)
        {
            Expression expression = new Expression(script, ExpressionOptions.LongAsDefault);
            foreach (KeyValuePair<string, object> parameter in ((ScriptContext)context).Parameters)
            {
                expression.Parameters[parameter.Key] = parameter.Value;
            }
            expression.EvaluateFunction += (name, args) => args.Result = Call(name, args.Parameters);
            return expression.Evaluate();
        }

        private static object Call(string name, NCalc.Handlers.FunctionData data)
        {
            MethodInfo method = ScriptEngineManager.Manager.FindFunction(FILTER_SCRIPT_ENGINE, name);
            if (method == null)
            {
                throw new MissingMethodException("Unknown script function: " + name);
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            for (int i = 0; i < args.Length && i < data.Count; i++)
            {
                args[i] = ConvertArgument(data.Evaluate(i), parameters[i].ParameterType);
            }
            return method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        // Numbers to the parameter's number type, a string to an enum member of that name, a list
        // to the array that the method takes.
        private static object ConvertArgument(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, (string)value);
            }
            if (value is IEnumerable items && !(value is string))
            {
                Type elementType = type.GetElementType() ?? typeof(object);
                object[] converted = items.Cast<object>().Select(item => ConvertArgument(item, elementType)).ToArray();
                Array array = Array.CreateInstance(elementType, converted.Length);
                Array.Copy(converted, array, converted.Length);
                return array;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace VALRELIO.Runtime.Scripts.Hosting
{
    public interface IScriptEngine
    {
        object Run(IScriptContext context, string script);
    }

    public interface IScriptContext
    {
        void SetParameter(string name, object value);
    }

    public class ScriptContext : IScriptContext
    {
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public void SetParameter(string name, object value)
        {
            Parameters[name] = value;
        }
    }

    public class ScriptEngineManager
    {
        public static ScriptEngineManager Manager { get; } = new ScriptEngineManager();

        private readonly IScriptEngine filterEngine = new FilterScriptEngine();

        // Keyed by engine and function name; an empty engine stands for every engine.
        private readonly Dictionary<string, MethodInfo> functions = new Dictionary<string, MethodInfo>();

        // Learns the public static functions of each [ScriptFunctions] class, by their [Script] or
        // [ScriptDescription] name.
        public void RegisterAssembly(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                ScriptFunctionsAttribute attribute = type.GetCustomAttribute<ScriptFunctionsAttribute>();
                if (attribute == null)
                {
                    continue;
                }
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    string name = method.GetCustomAttribute<ScriptAttribute>()?.Name ?? method.GetCustomAttribute<ScriptDescriptionAttribute>()?.Name;
                    if (name == null)
                    {
                        continue;
                    }
                    foreach (string engine in attribute.Engines.DefaultIfEmpty(""))
                    {
                        functions[engine + "|" + name] = method;
                    }
                }
            }
        }

        internal MethodInfo FindFunction(string engine, string name)
        {
            return functions.GetValueOrDefault(engine + "|" + name) ?? functions.GetValueOrDefault("|" + name);
        }

        public IScriptEngine GetScriptEngine(string name, bool throwIfMissing)
        {
            if (name == FilterScriptEngine.FILTER_SCRIPT_ENGINE)
            {
                return filterEngine;
            }
            return throwIfMissing ? throw new ArgumentException("Unknown script engine: " + name) : null;
        }

        public IScriptContext CreateContext()
        {
            return new ScriptContext();
        }
    }
}

namespace VALRELIO.Runtime.Biz.Scripts
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ScriptDescriptionAttribute : Attribute
    {
        public ScriptDescriptionAttribute(string name, string aliasResourceId, string[] categories)
        {
            Name = name;
            AliasResourceId = aliasResourceId;
            Categories = categories;
        }

        public string Name { get; }

        public string AliasResourceId { get; }

        public string[] Categories { get; }

        public string SummaryResourceId { get; set; }
    }

    [AttributeUsage(AttributeTargets.ReturnValue)]
    public class ScriptReturnTypeAttribute : Attribute
    {
        public ScriptReturnTypeAttribute(string entityName, string typeName)
        {
            EntityName = entityName;
            TypeName = typeName;
        }

        public string EntityName { get; }

        public string TypeName { get; }
    }
}
