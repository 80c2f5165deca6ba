/*
 * Checks by reflection that the plug-in's public methods carry ten ScriptDescriptionAttribute
 * entries, and that each alias and summary resource they name reads back non-empty.
 */
using System.Reflection;
using VALRELIO.Auth.Example;
using VALRELIO.Runtime.Biz.Scripts;
using Xunit;

namespace VALRELIO.Auth.ScriptFunctions.Tests
{
    public class ScriptDescriptionTests
    {
        [Fact]
        public void EveryDescriptionResolvesItsAliasAndSummary()
        {
            ScriptDescriptionAttribute[] descriptions = Program.PlugIn.GetTypes().SelectMany(type => type.GetMethods())
                .Select(method => method.GetCustomAttribute<ScriptDescriptionAttribute>()).Where(description => description != null).ToArray();

            // This count must be updated whenever a described function is added or removed.
            Assert.Equal(10, descriptions.Length);
            foreach (ScriptDescriptionAttribute description in descriptions)
            {
                // The resource ID is passed as the failure message, so a missing entry names
                // itself.
                Assert.False(string.IsNullOrEmpty(Program.ReadResource(description.AliasResourceId)), description.AliasResourceId);
                Assert.False(string.IsNullOrEmpty(Program.ReadResource(description.SummaryResourceId)), description.SummaryResourceId);
            }
        }
    }
}
