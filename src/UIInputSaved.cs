/*
 * Persists the input's text in PlayerPrefs under playerPrefsField: loaded at start, saved when the
 * application quits.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Input (Saved)")]
public class UIInputSaved : UIInput
{
    public string playerPrefsField;

    private void Start()
    {
        Init();
        // An empty key or a missing entry keeps the current text.
        if (!string.IsNullOrEmpty(playerPrefsField) && PlayerPrefs.HasKey(playerPrefsField)) text = PlayerPrefs.GetString(playerPrefsField);
    }

    private void OnApplicationQuit()
    {
        if (!string.IsNullOrEmpty(playerPrefsField)) PlayerPrefs.SetString(playerPrefsField, text);
    }
}
