using System;

namespace TortaZa.Helpers.AppConfigs
{
    /// <summary>
    /// The add-in's settings, as Resources/settings.json holds them.
    /// </summary>
    public class AppSetting
    {
        public SystemdSetting Systemd { get; set; }

        public CustomSetting Custom { get; set; }
    }

    public class SystemdSetting
    {
        public SettingItem ProductName { get; set; }

        public SettingItem PackageName { get; set; }

        public SettingItem OemName { get; set; }

        public SettingItem DebugMode { get; set; }

        public SettingItem MediumLine { get; set; }

        public SettingItem UseCorrectionType { get; set; }

        public SettingItem Expectation { get; set; }

        public SettingItem Environment { get; set; }

        /// <summary>
        /// The address of the proofreading service.
        /// </summary>
        public SettingItem ServiceAddress { get; set; }

        /// <summary>
        /// The program of the local proofreading service, started for the local medium lines.
        /// </summary>
        public SettingItem LocalServer { get; set; }

        public PublishmentSetting Publishment { get; set; }
    }

    public class PublishmentSetting
    {
        public SettingItem UpdateBranch { get; set; }

        public UpdateBranchSetting SelectedUpdateBranch { get; set; }
    }

    public class UpdateBranchSetting
    {
        public string PublishmentVersion { get; set; }
    }

    public class CustomSetting
    {
        public ThemeSetting Theme { get; set; }
    }

    /// <summary>
    /// The mark colours of the mistake levels ("#RRGGBB"); a level that is not enabled is
    /// neither counted nor marked.
    /// </summary>
    public class ThemeSetting
    {
        public SettingItem HighMistakeLevelColor { get; set; }

        public SettingItem NormalMistakeLevelColor { get; set; }

        public SettingItem LowMistakeLevelColor { get; set; }

        public SettingItem CustomMistakeLevelColor { get; set; }

        public SettingItem RiskMistakeLevelColor { get; set; }
    }

    public class SettingItem
    {
        public string Values { get; set; }

        public bool Enabled { get; set; } = true;

        public bool GetValue()
        {
            return bool.TryParse(Values, out bool value) && value;
        }

        public T GetValues<T>() where T : struct
        {
            return Enum.TryParse(Values, out T value) ? value : default(T);
        }
    }
}
