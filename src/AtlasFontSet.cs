using UnityEngine;

/// <summary>
/// One resolution's atlases and fonts. MenuSystem loads the set that fits the screen and points
/// each reference atlas and font at the entry with the same index.
/// </summary>
public class AtlasFontSet : ScriptableObject
{
	public UIAtlas[] m_atlases;
	public UIFont[] m_fonts;
}
