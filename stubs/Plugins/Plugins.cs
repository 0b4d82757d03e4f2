// Stand-ins for the phone services (Android JNI bridge, Google Play games services, Google in-app billing, Facebook, Everyplay, Flurry): plain, they keep what they are given and answer from it; billing answers unpaid and sign-in stays signed out unless a test's own call says otherwise.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
	/// <summary>The Android JNI bridge: there is no Java VM here, so every call only logs.</summary>
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string m_name;
		public AndroidJavaObject(string name) { m_name = name; }
		public void Call(string method, params object[] args) { Debug.Log("JNI " + m_name + "." + method); }
		public void CallStatic(string method, params object[] args) { Call(method, args); }
		public T GetStatic<T>(string field) where T : class { return Activator.CreateInstance(typeof(T), m_name + "." + field) as T; }
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public IntPtr GetRawClass() { return IntPtr.Zero; }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string name) : base(name) { } }
	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
		public static IntPtr FindClass(string name) { return IntPtr.Zero; }
		public static bool IsInstanceOf(IntPtr obj, IntPtr cls) { return false; }
	}
}

/// <summary>Google Play games services: sign-in, achievements, leaderboards and the cloud state slots, kept in memory.</summary>
public static class PlayGameServices
{
	static bool s_signedIn;
	static readonly Dictionary<int, string> s_state = new Dictionary<int, string>();
	public static readonly HashSet<string> unlockedAchievements = new HashSet<string>();
	public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
	public static string shown;
	public static event Action<bool> authenticationEvent;

	/// <summary>Only a test signs in here; the player stays signed out.</summary>
	public static void SignInForTest(bool signedIn) { s_signedIn = signedIn; }
	public static void authenticate() { if (authenticationEvent != null) authenticationEvent(s_signedIn); }
	public static void signOut() { s_signedIn = false; }
	public static bool isSignedIn() { return s_signedIn; }
	public static string stateDataForKey(int key) { string s; return s_signedIn && s_state.TryGetValue(key, out s) ? s : null; }
	public static void setStateData(string data, int key) { if (s_signedIn) s_state[key] = data; }
	public static void unlockAchievement(string id) { if (s_signedIn) unlockedAchievements.Add(id); }
	public static void submitScore(string leaderboardId, long score)
	{
		long best;
		if (s_signedIn && (!scores.TryGetValue(leaderboardId, out best) || score > best)) scores[leaderboardId] = score;
	}
	public static void showAchievements() { if (s_signedIn) shown = "achievements"; }
	public static void showLeaderboard(string id) { if (s_signedIn) shown = id; }
	public static void Reset() { s_signedIn = false; s_state.Clear(); unlockedAchievements.Clear(); scores.Clear(); shown = null; }
}

/// <summary>A product as the store lists it.</summary>
public class GoogleSkuInfo
{
	public string productId, title, price, type, description;
}

/// <summary>Google in-app billing: a purchase fails and nothing is owned, unless a test's own call sets it paid.</summary>
public static class GoogleIAB
{
	static bool s_paid;
	static readonly HashSet<string> s_owned = new HashSet<string>();
	public static void SetPaidForTest(bool paid) { s_paid = paid; }
	public static GoogleSkuInfo GetSkuInfo(string sku) { return s_paid ? new GoogleSkuInfo { productId = sku, price = "$0.99" } : null; }
	public static void purchaseProduct(string sku, bool consumable, Action<bool> done)
	{
		if (s_paid && !consumable) s_owned.Add(sku);
		Debug.Log("IAB purchase " + sku + ": " + (s_paid ? "paid" : "failed"));
		done(s_paid);
	}
	public static List<string> ownedProducts() { return new List<string>(s_owned); }
	public static void Reset() { s_paid = false; s_owned.Clear(); }
}

/// <summary>Facebook: logged out unless a test's own call logs in; keeps the friends, scores and posts it is given.</summary>
public static class Facebook
{
	static bool s_loggedIn;
	public static string userId = "";
	public static readonly List<Hashtable> friends = new List<Hashtable>();
	public static readonly Dictionary<string, Hashtable> scores = new Dictionary<string, Hashtable>();
	public static readonly List<string> posts = new List<string>();
	public static readonly List<string> invited = new List<string>();
	public static void LogInForTest(string id) { s_loggedIn = true; userId = id; }
	public static bool isLoggedIn { get { return s_loggedIn; } }
	public static void login(Action<bool> done) { done(s_loggedIn); }
	public static void logout() { s_loggedIn = false; }
	public static void post(string message) { if (s_loggedIn) posts.Add(message); }
	public static void invite(IEnumerable<string> ids) { if (s_loggedIn) invited.AddRange(ids); }
	/// <summary>Keeps the player's best score as the scores API would, as id, name and score.</summary>
	public static void postScore(int score)
	{
		Hashtable best;
		if (s_loggedIn && (!scores.TryGetValue(userId, out best) || (double)best["score"] < score))
			scores[userId] = new Hashtable { { "id", userId }, { "name", "You" }, { "score", (double)score } };
	}
	/// <summary>Whether a picture of this id is to be had: the player's or a friend's.</summary>
	public static bool HasPicture(string id) { return s_loggedIn && (id == userId || friends.Exists(f => (string)f["id"] == id)); }
	public static List<Hashtable> getScores() { return s_loggedIn ? new List<Hashtable>(scores.Values) : new List<Hashtable>(); }
	public static void Reset() { s_loggedIn = false; userId = ""; friends.Clear(); scores.Clear(); posts.Clear(); invited.Clear(); }
}

/// <summary>Everyplay replays: records while asked, keeps the length of each saved replay; nothing is captured.</summary>
public static class Everyplay
{
	public static bool isRecording;
	static float s_started;
	/// <summary>The seconds between the last start and stop of recording, until saved.</summary>
	public static float recordedLength;
	public static readonly List<float> savedReplays = new List<float>();
	public static bool IsSupported() { return true; }
	public static void StartRecording() { isRecording = true; s_started = Time.time; recordedLength = 0; }
	public static void StopRecording() { if (isRecording) recordedLength = Time.time - s_started; isRecording = false; }
	public static void SaveReplay() { savedReplays.Add(recordedLength); recordedLength = 0; }
	public static void Show() { Debug.Log("Everyplay shown with " + savedReplays.Count + " replays"); }
}

/// <summary>Flurry analytics: logs the event.</summary>
public static class FlurryBinding
{
	public static void logEvent(string name, bool timed) { Debug.Log("Flurry " + name); }
	public static void logEventWithParameters(string name, string key, string value, bool timed) { Debug.Log("Flurry " + name + " " + key + "=" + value); }
}
