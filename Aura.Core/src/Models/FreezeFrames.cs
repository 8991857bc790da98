using SQLite;

namespace Aura.Core.Models
{
    /// <summary>
    /// Table of the freeze frames kept in a driver profile.
    /// </summary>
    public class FreezeFrames
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}
