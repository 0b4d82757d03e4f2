/*
 * Holds build constants: a list of feature flags queried through HasFlag, bundle identifiers,
 * public and internal version strings, and the lvl array.
 */
using UnityEngine;
using System;

// Constants that control the game
public class BuildConfig
{  
    // settings for current build:
    public static string[] buildFlags = new string[] { "gpgs", "prestart" };
    
    public const string bundleIdentifierBase = "com.zalrizo.rockrunners.android.rowgplay";
    public const string bundleIdentifierBaseIAP = "com.zalrizo.rockrunners.android.rowgplay";
    public const string bundleVersion = "1.0.0";
    public const string bundleVersionInternal = "1.0.0f60";
    public static string[] lvl = { "YOUR_LICENSE_PUBLIC_KEY" };

    internal static bool HasFlag(string flag)
    {
        // Matches by exact, case-sensitive string equality, and returns false for any flag absent
        // from buildFlags.
        return Array.FindIndex(buildFlags, s => s == flag) >= 0;
    }
}
