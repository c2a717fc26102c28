/*
 * Checks that both configuration singletons read the same shipped file: five task keys in order,
 * all of them visible, the last one in the Analyzing group, and each group key mapped to its
 * language key.
 */
using System.Linq;
using Symelor.Est.Configuration.Application;
using Symelor.Shared.Components.TaskPerformer;
using Xunit;

namespace Symelor.Shared.Components.TaskPerformer.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// The program's AppConfiguration.xml is copied beside the test assembly, as beside the
        /// program; both singletons read it.
        /// </summary>
        [Fact]
        public void ShippedConfigurationListsThePluginTasksAndTheirGroups()
        {
            // AppConfiguration.Instance is stored in an ApplicationConfiguration array, so one set
            // of assertions covers both instances.
            foreach (ApplicationConfiguration configuration in new ApplicationConfiguration[] { ApplicationConfiguration.Instance, AppConfiguration.Instance })
            {
                // Sequences are compared element by element, so a reordered or extra task in the
                // file fails the test.
                Assert.Equal(
                    new[] { "FirmwareUpdateProgrammer1460", "FirmwareUpdateProgrammer1364", "FirmwareUpdateBelreTix", "FirmwareUpdateBWeb9108", "AnalyzingDumpProgrammer1460" },
                    configuration.Tasks.Select(t => t.Key));
                Assert.All(configuration.Tasks, t => Assert.True(t.IsVisible));
                Assert.Equal("Analyzing", configuration.Tasks.Last().GroupKey);
                Assert.Equal("TaskGroupUpdates", configuration.GetTaskGroupLanguageKey("FirmwareUpdate"));
                Assert.Equal("TaskGroupAnalyzing", configuration.GetTaskGroupLanguageKey("Analyzing"));
            }
        }
    }
}
