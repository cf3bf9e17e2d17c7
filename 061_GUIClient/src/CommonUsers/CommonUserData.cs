using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.IoC;

namespace GUIClient.CommonUsers
{
    /// <summary>
    /// One common user of a customer, as the property grid edits it: its index, the application's
    /// properties, and the custom properties of each plug-in that has common users. Values are kept
    /// in the stored (serialized) form; a changed value is written through the common user service.
    /// </summary>
    internal sealed class CommonUserData : ICustomTypeDescriptor
    {
        private readonly IApplicationTypeId applicationTypeId;
        private readonly CommonUserService service;
        private readonly Dictionary<KeyValuePair<int, int>, byte[]> cache = new Dictionary<KeyValuePair<int, int>, byte[]>();
        private readonly Dictionary<int, IList<IUdCommonUserProperty>> properties = new Dictionary<int, IList<IUdCommonUserProperty>>();

        internal CommonUserData(IApplicationTypeId applicationTypeId, CommonUserService service, int index, int id)
        {
            this.applicationTypeId = applicationTypeId;
            this.service = service;
            this.Index = index;
            this.Id = id;
        }

        internal int Id { get; }

        internal int Index { get; }

        /// <summary>
        /// Keeps a property's stored value (pluginId is the application's or a plug-in's
        /// identifier).
        /// </summary>
        internal void PutPropertyDataToCache(int pluginId, int dataId, byte[] data)
        {
            this.cache[new KeyValuePair<int, int>(pluginId, dataId)] = data;
        }

        /// <summary>
        /// The properties a user has for the application or for one plug-in; none when the plug-in
        /// has no common users.
        /// </summary>
        internal IEnumerable<IUdCommonUserProperty> GetUserProperties(int pluginId, IDbTransaction transaction)
        {
            if (!this.properties.TryGetValue(pluginId, out var list))
            {
                list = (this.service.ListPropertiesForUser(pluginId, this.Index, transaction) ?? Enumerable.Empty<IUdCommonUserProperty>()).ToList();
                this.properties[pluginId] = list;
            }
            return list;
        }

        /// <summary>
        /// A property's value, or null when the user has no value for it.
        /// </summary>
        internal object GetValue(int pluginId, int dataId)
        {
            if (!this.cache.TryGetValue(new KeyValuePair<int, int>(pluginId, dataId), out var data) || data == null)
                return null;

            var property = this.FindProperty(pluginId, dataId);
            return property == null ? null : new CommonUserSerializer(property).Deserialize(data);
        }

        /// <summary>
        /// Stores a property's new value through the common user service, which also writes it to
        /// the panels.
        /// </summary>
        internal void SetValue(int pluginId, int dataId, object value)
        {
            var property = this.FindProperty(pluginId, dataId);
            if (property == null)
                return;

            var data = new CommonUserSerializer(property).Serialize(value);
            this.service.SetValue(this, pluginId, dataId, data);
            this.PutPropertyDataToCache(pluginId, dataId, data);
        }

        private IUdCommonUserProperty FindProperty(int pluginId, int dataId)
        {
            return pluginId == this.applicationTypeId.Value
                ? CommonUserProperty.InstanceOf(dataId)
                : this.GetUserProperties(pluginId, null).FirstOrDefault(p => p.Identifier == dataId);
        }

        #region ICustomTypeDescriptor

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            var category = Properties.Resources.CommonUsersMenuName;
            var descriptors = new List<PropertyDescriptor>
            {
                new CommonUserIndexDescriptor(category, attributes),
            };
            descriptors.AddRange(CommonUserProperty.List().OrderBy(p => p.Ord)
                .Select(p => new CommonUserPropertyDescriptor(category, this.applicationTypeId.Value, p, attributes)));

            foreach (var plugin in this.service.Plugins)
            {
                if (!plugin.TryResolve<IUdCommonUsers>(out var commonUsers) || commonUsers == null)
                    continue;

                var pluginCategory = plugin.Resolve<IUdPluginInfo>().GetDisplayName();
                descriptors.AddRange(this.GetUserProperties(plugin.PluginIdentifier, null).OrderBy(p => p.Ord)
                    .Select(p => new CommonUserPropertyDescriptor(pluginCategory, plugin.PluginIdentifier, p, attributes)));
            }

            return new PropertyDescriptorCollection(descriptors.ToArray());
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() => ((ICustomTypeDescriptor)this).GetProperties(null);

        AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);

        string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);

        string ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(this, true);

        TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => null;

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => this;

        #endregion
    }
}
