/*
 * Loads and stores the game settings as XML in one file in the user's application-data folder,
 * using one serializer and one path built once for the type.
 */
using System.IO;
using System.Xml.Serialization;
using AlriVik.SOLVEDOR.DataContracts.Settings;

namespace AlriVik.SOLVEDOR.GameState.DAL
{
    internal sealed class SettingsDAL : ISettingsDAL
    {
        static readonly XmlSerializer serializer = new XmlSerializer(typeof(SettingsData));

        static readonly string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        static readonly string filename = System.IO.Path.Combine(folder, ".Settings.xml");

        public SettingsData GetSettings()
        {
            // A missing file makes OpenRead throw FileNotFoundException, and that exception
            // reaches the caller.
            using (FileStream stream = File.OpenRead(filename))
            {
                
                SettingsData result = (SettingsData)serializer.Deserialize(stream);
                return result;
            }
        }

        public void UpdateSettings(SettingsData settings)
        {
            // File.Create truncates an existing file, so each save replaces the whole document.
            using (FileStream stream = File.Create(filename))
            {
                serializer.Serialize(stream, settings);
            }
        }
    }
}
