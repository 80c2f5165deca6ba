// The example host does the platform's part for the plug-in: it registers the plug-in with the
// filter script engine, puts a small org into memory, sets the session user and runs scripts.
using System.Reflection;
using System.Resources;
using VALRELIO.Auth.Core;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Scripts;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Scripts;
using VALRELIO.Runtime.Scripts.Hosting;

namespace VALRELIO.Auth.Example
{
    public static class Program
    {
        public static readonly Assembly PlugIn = Assembly.Load("VALRELIO.Auth.ScriptFunctions");

        /// <summary>
        /// Runs once, before Main or the tests' first call to Run, so the plug-in's functions are
        /// registered and the org is in memory whichever way Program is entered.
        /// </summary>
        static Program()
        {
            ScriptEngineManager.Manager.RegisterAssembly(PlugIn);

            // A dept tree three levels deep, and users, one without a dept.
            Dept head = AddDept(1, "Head Office", "01");
            // Each full code extends its parent's by one segment, so East Sales (01/02/03) sits
            // under Sales (01/02), which sits under Head Office (01), while Research (01/04) is a
            // second branch.
            Dept sales = AddDept(2, "Sales", "01/02");
            Dept east = AddDept(3, "East Sales", "01/02/03");
            AddDept(4, "Research", "01/04");
            AddUser(1, "Alice", head);
            AddUser(2, "Bob", east);
            AddUser(3, "Carol", sales);
            // User 4 gets a null Dept, so a path through Dept on this user reads no value.
            AddUser(4, "Dave", null);
        }

        // Usage: example USER_ID SCRIPT... or example list CATEGORY
        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "list")
            {
                ListFunctions(args[1]);
                return 0;
            }
            // Set before any script runs so that functions reading the session user see it; with
            // no arguments it is null, the loop runs nothing and 0 is returned.
            DataContextManager.SessionContext.UserID = args.FirstOrDefault();
            int exitCode = 0;
            // Each later argument is its own script; a failing one is printed with its exception
            // type, the rest still run, and any failure makes the exit code 1.
            foreach (string script in args.Skip(1))
            {
                try
                {
                    Console.WriteLine(script + " => " + Describe(Run(script)));
                }
                catch (Exception e)
                {
                    Console.WriteLine(script + " => " + e.GetType().Name + ": " + e.Message);
                    exitCode = 1;
                }
            }
            return exitCode;
        }

        public static object Run(string script)
        {
            // Each call gets a fresh, empty context, so nothing set while one script runs carries
            // into the next.
            IScriptEngine engine = ScriptEngineManager.Manager.GetScriptEngine(FilterScriptEngine.FILTER_SCRIPT_ENGINE, true);
            return engine.Run(ScriptEngineManager.Manager.CreateContext(), script);
        }

        // A resource id reads "::BaseName|Key", the base name naming the plug-in's resources.
        public static string ReadResource(string resourceId)
        {
            // Substring(2) drops the two leading characters and Split separates the base name from
            // the key; ResourceManager.GetString gives null for a key it lacks.
            string[] parts = resourceId.Substring(2).Split('|');
            return new ResourceManager(parts[0], PlugIn).GetString(parts[1]);
        }

        private static void ListFunctions(string category)
        {
            // GetMethods without flags returns public static and instance methods, inherited ones
            // included; those without ScriptDescription are skipped.
            foreach (MethodInfo method in PlugIn.GetTypes().SelectMany(type => type.GetMethods()))
            {
                ScriptDescriptionAttribute description = method.GetCustomAttribute<ScriptDescriptionAttribute>();
                if (description != null && description.Categories.Contains(category))
                {
                    ScriptReturnTypeAttribute returnType = method.ReturnParameter.GetCustomAttribute<ScriptReturnTypeAttribute>();
                    Console.WriteLine(description.Name + " (" + ReadResource(description.AliasResourceId) + "): "
                        + ReadResource(description.SummaryResourceId) + " Returns " + (returnType.EntityName ?? returnType.TypeName) + ".");
                }
            }
        }

        private static string Describe(object result)
        {
            if (result is IEntity entity)
            {
                // An entity prints as its type name and key, such as VALRELIO.Org.User #2 for Bob.
                return entity.GetTypeName() + " #" + entity.GetEntityKey().Value;
            }
            string text = Convert.ToString(result);
            if (result is PartialFilter filter)
            {
                // A partial filter holding no filter would print as an empty string, so it is
                // shown as no filter.
                text = (filter.ToFilter() == null ? "no filter" : text) + " on [" + string.Join(", ", filter.PropertyNames) + "]";
            }
            // An AuthPartialFilter is also a PartialFilter, so it passes both checks and gets its
            // property list before its ids and full codes.
            if (result is AuthPartialFilter authFilter)
            {
                text += ", ids " + (authFilter.Keys ?? "none") + ", full codes " + (authFilter.FullCodes ?? "none");
            }
            return text;
        }

        private static Dept AddDept(long deptId, string name, string fullCode)
        {
            Dept dept = new Dept { DeptId = deptId, Name = name, FullCode = fullCode };
            // AddEntity stores by type name and key, so a second dept with the same id replaces
            // the first.
            ServiceFactory.AddEntity(dept);
            return dept;
        }

        private static void AddUser(long userId, string name, Dept dept)
        {
            ServiceFactory.AddEntity(new User { UserId = userId, Name = name, Dept = dept });
        }
    }
}
