/*
 * Saves and loads each user's GameProgressData as an XML file named after the username, placed
 * directly in the application data folder; Create and Update both replace the file.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using AlriVik.SOLVEDOR.DataContracts.Progress;

namespace AlriVik.SOLVEDOR.GameState.DAL
{
	sealed class GameProgressDAL : IGameProgressDAL
	{
		static readonly XmlSerializer serializer = new XmlSerializer(typeof(GameProgressData));
		static readonly string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

		static string GetPath(string username)
		{
			return Path.Combine(folder, Path.ChangeExtension(username, "xml"));
		}

		public void Create(string username, GameProgressData data)
		{
			using (var file = File.Create(GetPath(username)))
				serializer.Serialize(file, data);
		}

		public GameProgressData Get(string username)
		{
			// The stream is disposed after deserialization returns, and a missing file makes
			// OpenRead throw.
			using (var file = File.OpenRead(GetPath(username)))
				return (GameProgressData)serializer.Deserialize(file);
		}

		public void Update(string username, GameProgressData data)
		{
			using (var file = File.Create(GetPath(username)))
				serializer.Serialize(file, data);
		}
	}
}
