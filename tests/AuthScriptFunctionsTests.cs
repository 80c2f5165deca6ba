/*
 * Runs filter scripts through the example host's Run against the org that Program's static
 * constructor builds on first use, and checks what checkPermission, In and Between return. Each
 * script is parsed and evaluated as text, so integer literals arrive as longs and lists in
 * parentheses arrive as lists.
 */
using VALRELIO.Auth.Example;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;
using Xunit;

// The host's session and in-memory org are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALRELIO.Auth.ScriptFunctions.Tests
{
    public class AuthScriptFunctionsTests
    {
        // User 2 is in dept 3.
        [Theory]
        [InlineData("Equal", "3", true)]
        [InlineData("NotEqual", "3", false)]
        [InlineData("GreatThan", "2", true)]
        [InlineData("GreatThanEqual", "4", false)]
        [InlineData("LessThan", "3", false)]
        [InlineData("LessThanEqual", "3", true)]
        [InlineData("In", "(1, 3)", true)]
        [InlineData("NotIn", "(1, 3)", false)]
        [InlineData("Between", "(4, 9)", false)]
        public void CheckPermissionComparesTheFieldByTheRelation(string op, string value, bool expected)
        {
            // For op In and value (1, 3) the script reads
            // checkPermission(getEntityById('VALRELIO.Org.User', 2), 'Dept.DeptId', 'In', (1, 3)).
            Assert.Equal(expected, Program.Run("checkPermission(getEntityById('VALRELIO.Org.User', 2), 'Dept.DeptId', '" + op + "', " + value + ")"));
        }

        [Fact]
        public void CheckPermissionPassesANullFieldAndRejectsAList()
        {
            // User 9 goes into the static in-memory store and stays there for the tests that
            // follow.
            User user = new User { UserId = 9 };
            user["Roles"] = new List<long> { 1 };
            ServiceFactory.AddEntity(user);

            // User 4 has no dept, so the Dept field is null and the check passes.
            Assert.Equal(true, Program.Run("checkPermission(getEntityById('VALRELIO.Org.User', 4), 'Dept', 'Equal', 1)"));
            // A list-valued field cannot be compared and raises the service exception.
            Assert.Throws<VALRELIOServiceException>(() => Program.Run("checkPermission(getEntityById('VALRELIO.Org.User', 9), 'Roles', 'Equal', 1)"));
        }

        [Fact]
        public void InMatchesAnEntityByItsKeyAndConvertsTheValue()
        {
            // Dept 3 is matched by its key 3; the string '5' is compared as the number 5.
            Assert.Equal(true, Program.Run("In(getEntityById('VALRELIO.Org.Dept', 3), (1, 3))"));
            Assert.Equal(true, Program.Run("In('5', (4, 5))"));
            Assert.Equal(false, Program.Run("In(getEntityById('VALRELIO.Org.Dept', 2), (1, 3))"));
        }

        [Fact]
        public void BetweenIncludesBothBounds()
        {
            // Both 1 and 3 count as inside (1, 3), while 4 does not.
            Assert.Equal(true, Program.Run("Between(1, (1, 3))"));
            Assert.Equal(true, Program.Run("Between(3, (1, 3))"));
            Assert.Equal(false, Program.Run("Between(4, (1, 3))"));
        }
    }
}
