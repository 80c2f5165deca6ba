/*
 * Builds filters from the session user and from the user's organisation departments, for the
 * filter script engine. Each function returns a PartialFilter whose PropertyNames records the
 * property paths the filter uses. The department functions take the org unit id and type as
 * strings, parse them, and ask OrgUtils.GetCurrentUserLevelXDept for a dictionary of department
 * ids mapped to values. GetCurrentUserLevelXDept also returns those ids and values as comma-joined
 * lists inside an AuthPartialFilter. GenericTreeScriptFunctions.GetTreeFilterWithNestedFunction
 * takes an AuthPartialFilter like this.
 */
using System;
using System.Collections.Generic;

using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Org.Services;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Common.Context;

using VALRELIO.Runtime.Scripts;
using VALRELIO.Runtime.Biz.Core;
using VALRELIO.Runtime.Biz.Scripts;
using VALRELIO.Runtime.Metadata.Engine.Interface;
using VALRELIO.Auth.Core;
using VALRELIO.Runtime.Common;

namespace VALRELIO.Auth.ScriptFunctions
{
    [ScriptFunctions(new[] { FilterScriptEngine.FILTER_SCRIPT_ENGINE })]
    public static class DeptScriptFunctions
    {
        private const string ResourceIdPrefix = "::VALRELIO.Auth.ScriptFunctions.ScriptFunctionResources|Dept$";
        private const string Seperator = "/";


        [ScriptDescription("GetCurrentUser", ResourceIdPrefix + "CurrentUser_Alias", new string[] { "auth", "ui" }, SummaryResourceId = ResourceIdPrefix + "CurrentUser_Summary")]
        [return: ScriptReturnType("VALRELIO.Org.User", null)]
        public static PartialFilter GetCurrentUser()
        {
            Filter filter = null;
            SessionContext context = DataContextManager.SessionContext;
            // Matches the UserId property against the UserID of the current session.
            filter |= Filter.Equal("$.UserId", context.UserID);
            PartialFilter pf = new PartialFilter(filter);
            pf.PropertyNames.Add("$.UserId");
            return pf;

        }

        [ScriptDescription("CurrentDept", ResourceIdPrefix + "CurrentDept_Alias", new string[] { "auth", "ui" }, SummaryResourceId = ResourceIdPrefix + "CurrentDept_Summary")]
        [return: ScriptReturnType("VALRELIO.Org.Dept", null)]
        public static PartialFilter CurrentDept(string orgUnitId, string orgUnitType)
        {
            Filter filter = null;
            if (!string.IsNullOrEmpty(orgUnitId) && !string.IsNullOrEmpty(orgUnitType))
            {
                Dictionary<string, string> deptIds = OrgUtils.GetCurrentUserLevelXDept(long.Parse(orgUnitId), int.Parse(orgUnitType), -1);
                // If the lookup returns null, the filter stays null.
                if (deptIds != null)
                {
                    foreach (string deptId in deptIds.Keys)
                    {
                        // One equality test per department id, OR-ed together.
                        filter |= Filter.Equal("$.DeptId", deptId);
                    }
                }
            }
            PartialFilter pf = new PartialFilter(filter);
            pf.PropertyNames.Add("$.DeptId");

            return pf;
        }

        [ScriptDescription("GetCurrentUserLevelXDept", ResourceIdPrefix + "GetCurrentUserLevelXDept_Alias", new string[] { "auth" }, SummaryResourceId = ResourceIdPrefix + "GetCurrentUserLevelXDept_Alias_Summary")]
        [return: ScriptReturnType("VALRELIO.Org.Dept", null)]
        public static AuthPartialFilter GetCurrentUserLevelXDept(string orgUnitId, string orgUnitType, int level)
        {
            Filter filter = null;
            string fullCode = null;
            string deptIds = null;
            if (!string.IsNullOrEmpty(orgUnitId) && !string.IsNullOrEmpty(orgUnitType))
            {
                Dictionary<string, string> depts = OrgUtils.GetCurrentUserLevelXDept(long.Parse(orgUnitId), int.Parse(orgUnitType), level);
                if (depts != null)
                {
                    foreach (string deptId in depts.Keys)
                    {
                        filter |= Filter.Equal("$.DeptId", deptId);
                        if (fullCode == null)
                        {
                            fullCode = depts[deptId];
                        }
                        else
                        {
                            fullCode += "," + depts[deptId];
                        }

                        if (deptIds == null)
                        {
                            deptIds = deptId;
                        }
                        else
                        {
                            deptIds += "," + deptId;
                        }
                    }
                }
            }
            // Both lists stay null when no lookup ran or when the lookup returned null.
            AuthPartialFilter pf = new AuthPartialFilter(filter);
            pf.PropertyNames.Add("$.DeptId");
            pf.AppendFullCode(fullCode);
            pf.AppendId(deptIds);

            return pf;
        }

        // Loads the session user through IUserService, with UserID parsed as a long, and returns
        // that user's department.
        private static Dept GetCurrentUserDept()
        {
            IUserService userService = ServiceFactory.GetService<IUserService>();
            SessionContext context = DataContextManager.SessionContext;
            User user = userService.GetUserByUserId(long.Parse(context.UserID));
            return user.Dept;
        }
    }

}
