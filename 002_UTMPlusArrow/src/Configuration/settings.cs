using System.Collections.ObjectModel;

namespace UTMPlusArrow.Configuration
{
    /// <summary>
    /// Serialized as a whole to the shared settings file by SettingsProvider.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// لیست انواع مرز تعریف‌شده توسط کاربر
        /// </summary>
        public ObservableCollection<string> BorderTypes { get; set; }
        =  new ObservableCollection<string>();

    }
}
