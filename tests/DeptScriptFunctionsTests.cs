/*
 * Runs the department and user script functions against the example org. Each test checks the
 * filter text and the property names the filter references; for an AuthPartialFilter it also
 * checks the Keys and FullCodes the filter resolved.
 */
using VALRELIO.Auth.Core;
using VALRELIO.Auth.Example;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Common.Context;
using Xunit;

namespace VALRELIO.Auth.ScriptFunctions.Tests
{
    // The example org: depts 1 (01), 2 (01/02), 3 (01/02/03) and 4 (01/04); user 2 is in dept 3.
    public class DeptScriptFunctionsTests
    {
        [Fact]
        public void GetCurrentUserFiltersBySessionUser()
        {
            // Sets the shared session user that GetCurrentUser reads; the ID comes back as a
            // quoted string.
            DataContextManager.SessionContext.UserID = "3";
            PartialFilter filter = (PartialFilter)Program.Run("GetCurrentUser()");

            Assert.Equal("$.UserId = '3'", filter.ToString());
            Assert.Equal(new[] { "$.UserId" }, filter.PropertyNames);
        }

        [Fact]
        public void CurrentDeptFiltersByTheOrgUnitsDept()
        {
            // The arguments resolve to dept 3, which is the dept of user 2 in the example org.
            Assert.Equal("$.DeptId = '3'", Program.Run("CurrentDept('2', '2')").ToString());
        }

        [Fact]
        public void CurrentDeptWithoutOrgUnitGivesNoFilter()
        {
            PartialFilter filter = (PartialFilter)Program.Run("CurrentDept('', '')");

            // Empty arguments produce no condition, yet PropertyNames still lists $.DeptId.
            Assert.Null(filter.ToFilter());
            Assert.Equal(new[] { "$.DeptId" }, filter.PropertyNames);
        }

        [Fact]
        public void GetCurrentUserLevelXDeptGivesTheAncestorAtTheLevel()
        {
            AuthPartialFilter filter = (AuthPartialFilter)Program.Run("GetCurrentUserLevelXDept('3', '1', 1)");

            // Level counts full-code segments, so the level-1 ancestor has code 01, which is dept
            // 1.
            Assert.Equal("$.DeptId = '1'", filter.ToString());
            Assert.Equal("1", filter.Keys);
            Assert.Equal("01", filter.FullCodes);
        }

        [Fact]
        public void GetCurrentUserLevelXDeptBelowTheDeptGivesNothing()
        {
            AuthPartialFilter filter = (AuthPartialFilter)Program.Run("GetCurrentUserLevelXDept('2', '1', 3)");

            // Asking for level 3 finds no dept here, so the filter, Keys and FullCodes are all
            // null.
            Assert.Null(filter.ToFilter());
            Assert.Null(filter.Keys);
            Assert.Null(filter.FullCodes);
        }
    }
}
