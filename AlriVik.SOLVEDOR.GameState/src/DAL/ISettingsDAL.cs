/*
 * Reads and writes the single settings record as a whole.
 */
namespace AlriVik.SOLVEDOR.GameState.DAL
{
    using AlriVik.SOLVEDOR.DataContracts.Settings;

    internal interface ISettingsDAL
    {
        SettingsData GetSettings();

        void UpdateSettings(SettingsData settings);
    }
}
