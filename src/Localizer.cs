using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// English texts by key, read once from Resources/Strings.json. The Get*Key methods build the keys
/// of data-driven texts (characters, Rivr upgrades), which are then passed to GetText.
/// </summary>
public static class Localizer
{
	private static Dictionary<string, string> _strings;

	private static Dictionary<string, string> Strings
	{
		get
		{
			if (_strings == null)
			{
				string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Strings.json");
				_strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
			}
			return _strings;
		}
	}

	public static string GetText(string key)
	{
		return Strings[key];
	}

	public static string GetFormattedText(string key, params object[] args)
	{
		return string.Format(GetText(key), args);
	}

	/// <param name="characterSkinKey">"character.skin", e.g. "rowan.default"</param>
	public static string GetCharacterTitleKey(string characterSkinKey)
	{
		return "characters." + characterSkinKey + ".title";
	}

	public static string GetCharacterNickname(string characterSkinKey)
	{
		return "characters." + characterSkinKey + ".nickname";
	}

	/// <param name="rankKey">"upgrade.level", e.g. "thm.2"</param>
	public static string GetUpgradesTitleKey(string rankKey)
	{
		return "upgrades." + rankKey + ".title";
	}

	public static string GetUpgradesDescriptionKey(string rankKey)
	{
		return "upgrades." + rankKey + ".description";
	}
}
