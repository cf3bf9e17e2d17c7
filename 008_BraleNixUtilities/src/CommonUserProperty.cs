// Joined from ZENBEZA 041 (Utilities/CommonUserProperty.cs) into BraleNix's: the shared users' own settings 009's
// CommonUsers lists (ListCustomProperties). BraleNix has no remote-credentials type, so only language and access type.
using System;
using System.Collections.Generic;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Describes one per-user setting; the text and hint are fetched at each read so they follow
    /// the current culture.
    /// </summary>
    public sealed class CommonUserProperty : IUdCommonUserProperty
    {
        public const int Language = 1001;
        public const int AccessType = 1003;

        private readonly int userPropertyId;
        private readonly Func<string> description;
        private readonly Func<string> hint;
        private readonly Type propertyType;
        private readonly bool password;
        private readonly object defaultValue;
        private readonly int ord;

        private CommonUserProperty(int userPropertyId, Func<string> description, Func<string> hint, Type propertyType, bool password, object defaultValue, int ord)
        {
            this.userPropertyId = userPropertyId;
            this.description = description;
            this.hint = hint;
            this.propertyType = propertyType;
            this.password = password;
            this.defaultValue = defaultValue;
            this.ord = ord;
        }

        int IUdCommonUserProperty.Identifier
        {
            get { return userPropertyId; }
        }

        string IUdCommonUserProperty.Description
        {
            get { return description(); }
        }

        string IUdCommonUserProperty.Hint
        {
            // The hint delegate is optional and yields null when absent.
            get { return hint?.Invoke(); }
        }

        Type IUdCommonUserProperty.Type
        {
            get { return propertyType; }
        }

        bool IUdCommonUserProperty.Password
        {
            get { return password; }
        }

        object IUdCommonUserProperty.Default
        {
            get { return defaultValue; }
        }

        int IUdCommonUserProperty.Ord
        {
            get { return ord; }
        }

        /// <summary>
        /// Lazily yields the settings that apply to a user; the language entry is only offered for
        /// index 0 or 1 to 1000, while access type applies to every index.
        /// </summary>
        public static IEnumerable<IUdCommonUserProperty> List(int userIndex, TypeMaker fullTypeMaker)
        {
            // Order values are assigned in yield order, so the shown order depends on the sequence
            // below.
            int cnt = 0;

            if (userIndex == 0 || (userIndex >= 1 && userIndex <= 1000))
            {
                var languageType = fullTypeMaker.GetDefType("User.Property.Language");
                yield return new CommonUserProperty(CommonUserProperty.Language,
                  () => BraleNix.Config.CultureResources.GetString("User.Property.Language"),
                  () => BraleNix.Config.CultureResources.GetString("User.Property.Tips.Language"),
                  languageType, false, Enum.ToObject(languageType, 0), cnt++);
            }

            var allowedType = fullTypeMaker.GetDefType("User.Property.AccessType");
            yield return new CommonUserProperty(CommonUserProperty.AccessType,
              () => BraleNix.Config.CultureResources.GetString("CommonUserPropertyAccessType"),
              () => BraleNix.Config.CultureResources.GetString("CommonUserPropertyAccessTypeTip"),
              allowedType, false, Enum.ToObject(allowedType, 0), cnt++);
        }
    }
}
