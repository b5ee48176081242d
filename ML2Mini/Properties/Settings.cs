namespace ML2Mini.Properties
{
    /// <summary>Настройки пользователя: выбранный в списке ЭБУ элемент (Web).</summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("0")]
        public int Web
        {
            get { return (int)this["Web"]; }
            set { this["Web"] = value; }
        }
    }
}
