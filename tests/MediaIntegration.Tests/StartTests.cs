/*
 * Checks that a plugin given a site offers exactly one action for "Extenders" and returns null for
 * any other place.
 */
using System.Linq;
using MediaIntegration;
using Solrovan;
using Xunit;

namespace MediaIntegration.Tests
{
    public class StartTests
    {
        [Fact]
        public void HostGetsTheOneMainMenuActionOfThePlugin()
        {
            var plugin = new MenuExtenderPlugin();
            plugin.SetSite(new PluginSite());

            var action = Assert.Single(plugin.GetActionsFor("Extenders"));
            Assert.Equal("MediaIntegration", action.Name);
            Assert.Equal("ИнтеграцияМедиа", action.Title);
            // Repeated calls must return the same instance, not a new one.
            Assert.Same(action, plugin.GetActionsFor("Extenders").Single());
            Assert.Null(plugin.GetActionsFor("Toolbar"));
        }
    }
}
