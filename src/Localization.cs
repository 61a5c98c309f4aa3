using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// The game's texts in the device's language, from Data/Localization.json, which ships with the
/// game. Level titles are keyed by the scene's name.
/// </summary>
public static class Localization {

	private class Data {
		// The language id of each Application.systemLanguage name, e.g. "English" is "en".
		public Dictionary<string, string> languages;
		// The texts of each language id, by key.
		public Dictionary<string, Dictionary<string, string>> texts;
	}

	private static readonly Data _data = JsonMapper.ToObject<Data>(
		File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Localization.json")));

	/// <summary>
	/// The two-letter id of the device's language, or "en" for one the file does not name.
	/// </summary>
	public static string Current {
		get {
			string id;
			return _data.languages.TryGetValue(Application.systemLanguage.ToString(), out id) ? id : "en";
		}
	}

	/// <summary>
	/// A key without a text in the current language gives an empty string.
	/// </summary>
	public static string Get(string key) {
		Dictionary<string, string> texts;
		string text;
		return _data.texts.TryGetValue(Current, out texts) && texts.TryGetValue(key, out text) ? text : string.Empty;
	}

	/// <summary>
	/// Sets a text of the current language for this run, as Marketplace does with its titles.
	/// </summary>
	public static void Set(string key, string value) {
		Dictionary<string, string> texts;
		if(!_data.texts.TryGetValue(Current, out texts)) {
			texts = new Dictionary<string, string>();
			_data.texts[Current] = texts;
		}
		texts[key] = value;
	}
}
