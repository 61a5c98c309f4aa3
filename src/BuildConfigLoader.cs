using System;
using System.IO;
using LitJson;

/// <summary>
/// Reads the build's configuration once, from Data/BuildConfig.json, which ships with the game.
/// </summary>
public static class BuildConfigLoader {

	private static BuildConfigCollection.BuildConfiguration _configuration;

	public static BuildConfigCollection.BuildConfiguration LoadConfiguration() {
		if(_configuration == null) {
			// LitJson reads enums only from numbers; the file names them.
			JsonMapper.RegisterImporter<string, StoreType>(name => (StoreType)Enum.Parse(typeof(StoreType), name));
			JsonMapper.RegisterImporter<string, BuildConfigCollection.PurchaseType>(
				name => (BuildConfigCollection.PurchaseType)Enum.Parse(typeof(BuildConfigCollection.PurchaseType), name));
			string path = Path.Combine(AppContext.BaseDirectory, "Data", "BuildConfig.json");
			_configuration = JsonMapper.ToObject<BuildConfigCollection.BuildConfiguration>(File.ReadAllText(path));
		}
		return _configuration;
	}
}
