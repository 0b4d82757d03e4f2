/*
 * Loads localized strings for one language and serves them by id. Init stores itself as the static
 * instance, picks a language pack from the system language and indexes that pack's texts by id;
 * GetText then looks ids up and returns an error string instead of throwing when an id is missing
 * or its format arguments don't fit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Locale
{
	public static Locale s_instance;

	// auto-generated location data object
	public LocaleData m_data;

	public int m_currentLanguageIndex = 0;	// selected language pack
	public LocalizedLanguage currentLanguage
	{
		get { return m_data.languages[m_currentLanguageIndex]; }
	}

	// quick access: text id => index in current language's LocalizedText[]
	private Dictionary<string, int> m_ids;

	public void Init(LocaleData data, SystemLanguage language)
	{
		s_instance = this;

		m_data = data;
		if (m_data != null)
		{
			SelectLanguage(language);

			// Only the selected language is indexed; empty ids are skipped, and a duplicate id
			// keeps its first index and logs an error.
			m_ids = new Dictionary<string, int>(currentLanguage.texts.Length);
			for (int n = 0; n < currentLanguage.texts.Length; ++n)
			{
				LocalizedText text = currentLanguage.texts[n];
				if (text != null && text.id.Length > 0)
				{
					if (m_ids.ContainsKey(text.id))
					{
						Debug.LogError("already has key " + text.id);
						continue;
					}
					m_ids.Add(text.id, n);
				}
			}
		}
		else
		{
			Debug.LogError("No LocaleData object found!");
		}
	}

	private void SelectLanguage(SystemLanguage language)
	{
		// language unified & only 5 supported
		string lang = "English";
		switch (language)
		{
			case SystemLanguage.French:
				lang = "French"; break;
			case SystemLanguage.Italian:
				lang = "Italian"; break;
			case SystemLanguage.German:
				lang = "German"; break;
			case SystemLanguage.Spanish:
				lang = "Spanish"; break;
			default:
				break;	// English
		}

		// Falls back to pack 0 when no name matches, e.g. any unlisted system language looks for
		// English and, if no pack has that name, gets the first pack.
		m_currentLanguageIndex = 0;
		for (int n = 0; n < m_data.languages.Length; ++n)
		{
			LocalizedLanguage found = m_data.languages[n];
			if (found.languageName == lang)
			{
				m_currentLanguageIndex = n;
				break;
			}
		}
	}

	public string GetText(string id)
	{
		int index;
		if(m_ids.TryGetValue(id, out index))
		{
			LocalizedText t = currentLanguage.texts[index];
			string text = t.text;
			return text;	
		}
		
		Debug.LogError("Couldn't find locale text with ID '" + id + "'");
		return "ERROR: ID '" + id + "' not found";
	}
	
	public string GetText(string id, params object[] objs)
	{
		string text = GetText(id);
		
		try
		{
			text = string.Format(text, objs);
		}
		catch (Exception e)
		{
			text = "ERROR: ID '" + id + "' mismatching parameter index";
			
			// Builds a diagnostic with the raw text and every argument, while the caller still
			// gets the short error string.
			string help = e.Message + "\nText ID='" + id + "' Value='" + GetText(id) + "' with " + objs.Length + " parameters: ";
			for (int i = 0; i < objs.Length; ++i)
			{
				if (i > 0)
					help += ", ";
				help += "'" + objs[i] + "'";
			}
			
			Debug.LogError(help);
		}
			
		return text;
	}

	public static Locale GetInstance()
	{
		return s_instance;
	}
}
