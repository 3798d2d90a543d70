/*
 * Drives the plugin once: attach a site, run the one action listed under "Extenders", then shut it
 * down.
 */
using System;
using System.Linq;
using MediaIntegration;
using Solrovan;

namespace Example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var plugin = new MenuExtenderPlugin();
            plugin.SetSite(new PluginSite());

            // Single throws unless exactly one action is returned.
            plugin.GetActionsFor("Extenders").Single().Execute(null, null);

            plugin.Shutdown();
        }
    }
}
