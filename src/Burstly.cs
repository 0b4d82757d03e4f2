/*
 * Bridges Unity game code to Java methods on the Android activity for banner ads, interstitial ads
 * and a terms session. Each call gets the current activity through the UnityPlayer class and
 * releases every Java wrapper with nested using blocks. Interstitial and terms calls first check
 * that the running activity is an instance of BurstlyActivity and do nothing when it is not, while
 * banner calls invoke the activity directly. Init instead calls a static initBurstly method on
 * that class. The ad and init methods return at once off Android.
 */
using UnityEngine;

public class Burstly {
	/// <summary>
	/// Slash-separated base path: IsAvailable appends /BurstlyActivity for JNI FindClass, and the
	/// other methods append .BurstlyActivity for AndroidJavaClass.
	/// </summary>
	const string packageName = "com/fenratro/rockrunners";
	
	public static void Init() {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}
		
		// initBurstly is static on the Java side, so no activity instance is needed here; the
		// wrapper is disposed explicitly instead of with using.
		AndroidJavaClass cls_BurstlyActivity = new AndroidJavaClass(packageName + ".BurstlyActivity");
		cls_BurstlyActivity.CallStatic("initBurstly");
		cls_BurstlyActivity.Dispose();
	}
	
	public static void ShowBannerAds(bool secondBanner, bool onTop) {
		Debug.Log ("ShowBannerAds " + secondBanner + ", " + onTop);
		
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}
		
		// Attaches the calling thread to the Java VM so the JNI calls below can run even when this
		// is not called from the main thread.
		AndroidJNI.AttachCurrentThread ();
		
		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity")) {
				// No instance check here, unlike the interstitial and terms calls; both flags
				// reach Java as booleans.
				currentActivity.Call ("ShowBannerAds", secondBanner, onTop);
			}
		}
	}
	
	public static void HideBannerAds() {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}
		
		AndroidJNI.AttachCurrentThread ();

		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity")) {
				currentActivity.Call ("HideBannerAds");
			}
		}
	}
	
	public static void ShowInterstitialAds(bool secondInterstitial) {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}
		
		// Same lookup as the banner calls, plus the instance check below.
		AndroidJNI.AttachCurrentThread();
		
		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
				using (AndroidJavaClass cls_BurstlyActivity = new AndroidJavaClass (packageName + ".BurstlyActivity")) {
					// Compares raw JNI handles; when the current activity is not a BurstlyActivity
					// the request is dropped without any log.
					if (AndroidJNI.IsInstanceOf (currentActivity.GetRawObject(), cls_BurstlyActivity.GetRawClass())) {
						currentActivity.Call ("ShowInterstitialAds", secondInterstitial);
					}
				}
			}
		}
	}
	
	public static void HideInterstitialAds() {
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}
		
		AndroidJNI.AttachCurrentThread ();
		
		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity")) {
				using (AndroidJavaClass cls_BurstlyActivity = new AndroidJavaClass (packageName + ".BurstlyActivity")) {
					if (AndroidJNI.IsInstanceOf (currentActivity.GetRawObject (), cls_BurstlyActivity.GetRawClass ())) {
						currentActivity.Call ("HideInterstitialAds");
					}
				}
			}
		}	
	}
	
	public static bool IsAvailable() {
		if (Application.platform != RuntimePlatform.Android) {
			return false;
		}
		
		// FindClass yields a zero pointer when the class is not packaged in the app, so a non-zero
		// handle means the Java side exists.
		return AndroidJNI.FindClass (packageName + "/BurstlyActivity") != System.IntPtr.Zero;
	}
	
	public static void InitTerms(bool preCoppa, bool useCustomSkin) {
		// Prefixes the frame number so the order of terms calls can be followed in the log.
		Debug.Log (@"[" + Time.frameCount + @"] InitTerms");

		AndroidJNI.AttachCurrentThread();

        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
            using (AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
                using (AndroidJavaClass cls_BurstlyActivity = new AndroidJavaClass(packageName + ".BurstlyActivity"))
				{
					if (AndroidJNI.IsInstanceOf(currentActivity.GetRawObject(), cls_BurstlyActivity.GetRawClass()))
					{
						// Starts the terms session with no arguments passed to Java.
						currentActivity.Call("initialiseTermsSessionOnUIThread");
					}
				}
			}
		}
	}
	
	public static void ShowTermsUI() {
		Debug.Log (@"[" + Time.frameCount + @"] ShowTermsUI");

		AndroidJNI.AttachCurrentThread();

		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity"))
			{
				using (AndroidJavaClass cls_BurstlyActivity = new AndroidJavaClass(packageName + ".BurstlyActivity"))
				{
					if (AndroidJNI.IsInstanceOf (currentActivity.GetRawObject(), cls_BurstlyActivity.GetRawClass()))
					{
						// Shows the terms screen only when the current activity is a
						// BurstlyActivity.
						currentActivity.Call ("showTermsUI");
					}
				}
			}
		}
	}
	
	public static void CloseTermsSession() {
		AndroidJNI.AttachCurrentThread();

        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
            using (AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
                using (AndroidJavaClass cls_BurstlyActivity = new AndroidJavaClass(packageName + ".BurstlyActivity"))
				{
					if (AndroidJNI.IsInstanceOf(currentActivity.GetRawObject(), cls_BurstlyActivity.GetRawClass()))
					{
						// Ends the terms session on the Java side, under the same instance check
						// as the other terms calls.
						currentActivity.Call ("closeTermsSession");
					}
				}
			}
		}
	}
}
