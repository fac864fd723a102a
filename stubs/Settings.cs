// Stand-in for the host's settings system (Dorrinex.ModelSystem.Common.Core and its repositories,
// Dorrinex.Business.Steuern.EGFGlobal): setting definitions, the repositories that list them, and
// a provider that keeps a session's setting values.
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrinex.ModelSystem.Common.Core;
using Dorrinex.ModelSystem.Common.Core.Repository;
using Dorrinex.ModelSystem.Contracts.Core;
using Dorrinex.ModelSystem.Runtime.Core;

namespace Dorrinex.ModelSystem.Common.Core
{
    public enum FormGroup { Common, Drucken, EGF, EUER }

    public enum SettingScope { ModelFormGroup, User }

    public class SettingConfig
    {
        public SettingConfig(string key, Type valueType, SettingScope scope, FormGroup group, DateTime validFrom, DateTime validTo, string defaultValue = null)
        {
            Key = key;
            ValueType = valueType;
            Scope = scope;
            Group = group;
            ValidFrom = validFrom;
            ValidTo = validTo;
            DefaultValue = defaultValue;
        }

        public string Key { get; }
        public Type ValueType { get; }
        public SettingScope Scope { get; }
        public FormGroup Group { get; }
        public DateTime ValidFrom { get; }
        public DateTime ValidTo { get; }
        /// <summary>The value as text, or null where the setting has none.</summary>
        public string DefaultValue { get; }
    }

    public class Setting
    {
        public Setting(string key, string value) { Key = key; Value = value; }
        public string Key { get; }
        public string Value { get; set; }
    }

    public interface IModelSettingsInfo
    {
        Guid VersionSessionId { get; }
    }

    /// <summary>What the settings dialog passes to its pages: the session whose settings it shows.</summary>
    public class ModelSettingsInfo : IModelSettingsInfo
    {
        public ModelSettingsInfo(Guid versionSessionId) { VersionSessionId = versionSessionId; }
        public Guid VersionSessionId { get; }
    }

    /// <summary>Keeps a session's setting values; a setting not yet written holds its default.</summary>
    public class ModelSettingsProvider : IModelSettingsProvider
    {
        private readonly Dictionary<string, Setting> _settings = new Dictionary<string, Setting>();

        public ModelSettingsProvider(SettingConfigRepository configRepository) { ConfigRepository = configRepository; }

        public SettingConfigRepository ConfigRepository { get; }

        public IEnumerable<Setting> GetSettings(IModelSettingsInfo settingsInfo)
        {
            foreach (var config in ConfigRepository.GetValidConfigs(settingsInfo))
            {
                if (!_settings.TryGetValue(config.Key, out var setting))
                    _settings[config.Key] = setting = new Setting(config.Key, config.DefaultValue);
                yield return setting;
            }
        }
    }
}

namespace Dorrinex.ModelSystem.Common.Core.Repository
{
    public class SettingConfigRepository
    {
        public SettingConfigRepository()
        {
            AddConfigItems();
        }

        protected List<SettingConfig> SettingConfigList { get; } = new List<SettingConfig>();

        protected virtual void AddConfigItems() { }

        /// <summary>The configs whose dates hold the model year of the session.</summary>
        public IEnumerable<SettingConfig> GetValidConfigs(IModelSettingsInfo settingsInfo)
        {
            var year = ModelSessionManager.GetVersionSessionById(settingsInfo.VersionSessionId).ModelMetaData.Year;
            return SettingConfigList.Where(c => c.ValidFrom.Year <= year && year <= c.ValidTo.Year).ToList();
        }

        /// <summary>A setting is shown on the page of its form group.</summary>
        public virtual string GetElementPropertyPageKey(SettingConfig config, IModelSettingsInfo settingsInfo) => config.Group.ToString();
    }

    public class ModelSettingConfigRepository : SettingConfigRepository { }
}

namespace Dorrinex.Business.Steuern.EGFGlobal
{
    public class EGFSettingConfigRepository : ModelSettingConfigRepository { }
}
