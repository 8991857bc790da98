using SQLite;

namespace Aura.Core.Models
{
    /// <summary>
    /// One key/value row of settings.db or pdsvarst.db. Values are stored as text.
    /// </summary>
    public class AppSetting
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
