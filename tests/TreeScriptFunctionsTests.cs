/*
 * Checks how the tree script functions look up entities and build filters that match a node and
 * everything below it. The tests use the example Dept entity and entity metadata that they
 * register themselves.
 */
using VALRELIO.Auth.Example;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;
using Xunit;

namespace VALRELIO.Auth.ScriptFunctions.Tests
{
    public class TreeScriptFunctionsTests
    {
        [Fact]
        public void GetEntityByIdTruncatesTheId()
        {
            User user = new User { UserId = 12 };
            ServiceFactory.AddEntity(user);

            // 12.9 must reach the entity with ID 12, so the fraction is dropped rather than
            // rounded up to 13.
            Assert.Same(user, Program.Run("getEntityById('VALRELIO.Org.User', 12.9)"));
        }

        [Fact]
        public void GetTreeFilterMatchesSelfAndDescendants()
        {
            PartialFilter filter = (PartialFilter)Program.Run("GetTreeFilter('VALRELIO.Org.Dept', '.', '2,4', 3, '01/02,01/04')");

            // Each ID becomes an equality term and each full code becomes a LIKE on the code plus
            // '/%'; all the terms are ORed together.
            Assert.Equal("($.DeptId = 2 OR $.DeptId = 4 OR $.FullCode LIKE '01/02/%' OR $.FullCode LIKE '01/04/%')", filter.ToString());
            Assert.Equal(new[] { "$.DeptId", "$.DeptId", "$.FullCode", "$.FullCode" }, filter.PropertyNames);
        }

        [Fact]
        public void GetTreeFilterWithNestedFunctionUsesTheNestedDepts()
        {
            PartialFilter filter = (PartialFilter)Program.Run("GetTreeFilterWithNestedFunction('VALRELIO.Org.Dept', '/', GetCurrentUserLevelXDept('2', '2', 2), 3, '')");

            Assert.Equal("($.DeptId = 2 OR $.FullCode LIKE '01/02/%')", filter.ToString());
            // The names come in a different order from the plain GetTreeFilter case.
            Assert.Equal(new[] { "$.DeptId", "$.FullCode", "$.DeptId" }, filter.PropertyNames);
            // An empty nested result still yields a filter, built with -9999 as both the key and
            // the code.
            Assert.Equal("($.DeptId = -9999 OR $.FullCode LIKE '-9999/%')",
                Program.Run("GetTreeFilterWithNestedFunction('VALRELIO.Org.Dept', '/', GetCurrentUserLevelXDept('', '', 1), 3, '')").ToString());
        }

        [Fact]
        public void GetTreeFilterOutsideBaseTreeNeedsAMarkedProperty()
        {
            // Only Category marks its Code property with TreePropertyKey; Tag has no such mark.
            PropertyInfo code = new PropertyInfo("Code", "System.String") { ExtendMap = { ["TreePropertyKey"] = "FullCode" } };
            MetadataEngineFactory.Register(new PersistentEntityInfo("Test.Category", null, "CategoryId", code));
            MetadataEngineFactory.Register(new PersistentEntityInfo("Test.Tag", null, "TagId", new PropertyInfo("Code", "System.String")));

            // For this entity the marked Code property carries the match: code 07, then the
            // separator '.', then %, with no ID term.
            Assert.Equal("($.Code LIKE '07.%')", Program.Run("GetTreeFilter('Test.Category', '.', '5', 2, '07')").ToString());
            Assert.Throws<VALRELIOMetadataException>(() => Program.Run("GetTreeFilter('Test.Tag', '.', '5', 2, '07')"));
        }
    }
}
