/*
 * Holds a localization key with its parameters and turns it into display text through
 * LocalizationEngine; the reserved LOCTEXT key marks raw text that is passed in as its only
 * parameter.
 */
using Cat.Localization;
using System;
using UnityEngine;

[Serializable]
public struct LocKey : IText
{
	private const string LOCTEXT = "loctext";

	[SerializeField]
	public string key;

	[SerializeField]
	public string[] parameters;

	public static LocKey RAW(string txt)
    {
		// Raw text becomes the only parameter of the LOCTEXT key, so HasAutoTooltip is false for
		// it.
		return new LocKey(LOCTEXT, txt);
    }

	public static LocKey RAW(object o)
	{
		return new LocKey(LOCTEXT, o.ToString());
	}

	public static LocKey LOCALIZE(string key)
	{
		return new LocKey(key);
	}

	public static LocKey EMPTY()
    {
		return new LocKey("");
    }

	public LocKey(string _key)
	{
		key = _key;
		parameters = Array.Empty<string>();
	}

	public LocKey(string _key, string _par1)
	{
		key = _key;
		parameters = new string[1] { _par1 };
	}

	public LocKey(string _key, string _par1, string _par2)
	{
		key = _key;
		parameters = new string[2] { _par1, _par2 };
	}

	public LocKey(string _key, string[] _parameters)
	{
		key = _key;
		parameters = _parameters;
	}

	public string Text
	{
		get
		{
			// A null or empty key, as EMPTY makes, gives empty text without calling the engine.
			if (!Exists)
			{
				return string.Empty;
			}
			return LocalizationEngine.GetText(key, parameters);
		}
	}

	public bool Exists => !key.IsNullOrEmpty();
	public bool HasAutoTooltip => key != LOCTEXT;
}
