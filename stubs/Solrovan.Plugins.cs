// Stand-in for the Solrovan host's plug-in contract: plug-ins, actions, settings nodes, and the plug-in site
// that the host hands to a plug-in (here with an in-memory settings node).
using System;
using System.Collections.Generic;
using Solrovan.Actions;
using Solrovan.Plugins;

namespace Solrovan
{
    /// <summary>
    /// A named node of settings with values and child nodes.
    /// </summary>
    public interface IValueContainer
    {
        IValueContainer FindNode(string name);

        IValueContainer CreateNode(string name, string type_name);

        object GetValue(string name);

        void SetValue(string name, object value);
    }

    public class ValueContainer : IValueContainer
    {
        private readonly Dictionary<string, ValueContainer> _nodes = new Dictionary<string, ValueContainer>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public IValueContainer FindNode(string name) => _nodes.GetValueOrDefault(name);

        public IValueContainer CreateNode(string name, string type_name) => _nodes[name] = new ValueContainer();

        public object GetValue(string name) => _values.GetValueOrDefault(name);

        public void SetValue(string name, object value) => _values[name] = value;
    }

    /// <summary>
    /// The plug-in site of the host, with one settings node for each scope.
    /// </summary>
    public class PluginSite : IPluginSite, IPluginSitePersist
    {
        private readonly Dictionary<SettingsScope, IValueContainer> _settings = new Dictionary<SettingsScope, IValueContainer>();

        public IValueContainer GetSettingsNode(SettingsScope scope)
        {
            if (!_settings.TryGetValue(scope, out var node))
            {
                _settings[scope] = node = new ValueContainer();
            }

            return node;
        }
    }
}

namespace Solrovan.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExtenderAttribute : Attribute
    {
        public ExtenderAttribute(string extended_object)
        {
        }
    }

    public enum SettingsScope
    {
        Main
    }

    public interface IPluginSite
    {
    }

    public interface IPluginSitePersist
    {
        IValueContainer GetSettingsNode(SettingsScope scope);
    }

    public interface IBasePlugin
    {
        void SetSite(IPluginSite environment);

        void Shutdown();
    }
}

namespace Solrovan.Actions
{
    public interface IAction
    {
        string Name { get; }

        string Title { get; }

        void Execute(object target, object arguments);
    }

    public interface IActionExtender
    {
        IEnumerable<IAction> GetActionsFor(object any_object);
    }
}

namespace D3API.Common.Action
{
    /// <summary>
    /// An action that runs its handler with itself, the target and the arguments.
    /// </summary>
    public class DelegateAction : IAction
    {
        private readonly Action<IAction, object, object> _handler;

        public DelegateAction(Action<IAction, object, object> handler, string name, string title, string description)
        {
            _handler = handler;
            Name = name;
            Title = title;
        }

        public string Name { get; }

        public string Title { get; }

        public void Execute(object target, object arguments) => _handler(this, target, arguments);
    }
}
