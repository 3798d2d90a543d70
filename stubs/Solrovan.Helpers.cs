// Stand-in for the host SDK's Solrovan.Helpers: descriptions and display names read from a resource type.
using System;
using System.ComponentModel;
using System.Reflection;

namespace Solrovan.Helpers
{
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _propertyName;
        private readonly Type _resourceType;

        public LocalizedDescriptionAttribute(string property_name, Type resource_type)
        {
            _propertyName = property_name;
            _resourceType = resource_type;
        }

        public override string Description => ResourceString.Read(_resourceType, _propertyName);
    }

    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string _propertyName;
        private readonly Type _resourceType;

        public LocalizedDisplayNameAttribute(string property_name, Type resource_type)
        {
            _propertyName = property_name;
            _resourceType = resource_type;
        }

        public override string DisplayName => ResourceString.Read(_resourceType, _propertyName);
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The description of an enum value, or its name where it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }

    internal static class ResourceString
    {
        public static string Read(Type resource_type, string property_name) =>
            resource_type.GetProperty(property_name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                ?.GetValue(null) as string ?? property_name;
    }
}
