/*
 * Serialized text tables: an asset holds languages, each a name plus id and text pairs that Locale
 * indexes.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalizedText
{
	public string id;
	public string text;
	public bool used = false;
}

[Serializable]
public class LocalizedLanguage
{
	public string languageName;
	public LocalizedText[] texts;
}

public class LocaleData : ScriptableObject
{
	public LocalizedLanguage[] languages;
}
