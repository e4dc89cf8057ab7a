/*
 * Stores custom levels as XML-serialized LevelData, one file per level name, in a Levels folder
 * under the user's application data folder, and creates that folder on construction. Create and
 * Update both overwrite the whole file.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AlriVik.SOLVEDOR.DataContracts;

namespace AlriVik.SOLVEDOR.GameState.DAL
{
	sealed class CustomLevelDAL : ICustomLevelDAL
	{
		static readonly XmlSerializer serializer = new XmlSerializer(typeof(LevelData));
		static readonly string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Levels");

		public CustomLevelDAL()
		{
			if (!Directory.Exists(folder))
				Directory.CreateDirectory(folder);
		}

		static string PathOfLevelName(string levelName)
		{
			// ChangeExtension replaces the text after the last dot, so "a.b" and "a.xml" map to
			// the same file, and a name without a dot gains ".xml".
			return Path.Combine(folder, Path.ChangeExtension(levelName, "xml"));
		}

		public IEnumerable<string> GetLevelsNames()
		{
			// Lists every file in the folder, whatever its extension.
			return Directory.GetFiles(folder).Select(p => Path.GetFileNameWithoutExtension(p));
		}

		public void Create(string levelName, LevelData levelData)
		{
			using (var stream = File.Create(PathOfLevelName(levelName)))
				serializer.Serialize(stream, levelData);
		}

		public LevelData Read(string levelName)
		{
			LevelData data;
			// OpenRead throws if no file exists for the name.
			using (var stream = File.OpenRead(PathOfLevelName(levelName)))
				data = (LevelData)serializer.Deserialize(stream);
			return data;
		}

		public void Update(string levelName, LevelData levelData)
		{
			using (var stream = File.Create(PathOfLevelName(levelName)))
				serializer.Serialize(stream, levelData);
		}

		public void Delete(string levelName)
		{
			File.Delete(PathOfLevelName(levelName));
		}
	}
}
