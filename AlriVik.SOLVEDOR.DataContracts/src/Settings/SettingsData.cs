/*
 * Stores two volume settings: a general default and one for music.
 */
namespace AlriVik.SOLVEDOR.DataContracts.Settings
{
    public sealed class SettingsData
    {
        public float DefaultVolume { get; set; }
        public float MusicVolume { get; set; }
    }
}
