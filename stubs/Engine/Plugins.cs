// Stand-ins for the plug-ins that talk to outside services, which are not rebuilt: GCM (push
// messages), AdMob (ad banners) and CameraFade (a screen fade, with no screen to darken here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class GCM
{
	static Action<string> registered;
	static Action<Dictionary<string, object>> received;

	public static void Initialize() { }

	public static void SetRegisteredCallback(Action<string> callback) => registered = callback;

	public static void SetMessageCallback(Action<Dictionary<string, object>> callback) => received = callback;

	// Answers at once with an id made from the device id.
	public static void Register(string[] senderIds) => registered?.Invoke("GCM-" + SystemInfo.deviceUniqueIdentifier);

	public static void ShowToast(string text) => Console.WriteLine("Toast: " + text);

	// The device's part: a push message arrives.
	public static void Receive(Dictionary<string, object> table) => received?.Invoke(table);
}

public enum GADBannerSize { SMART_BANNER }

public class GoogleMobileAdBanner
{
	public void Show() { }

	public void Hide() { }

	public void Refresh() { }
}

public class AndroidAdMobController
{
	public static readonly AndroidAdMobController instance = new AndroidAdMobController();

	public void Init(string adUnitId) { }

	public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size) => new GoogleMobileAdBanner();
}

public class CameraFade : MonoBehaviour
{
	static CameraFade instance;

	// Calls OnFadeFinish once delay and duration have passed, frame by frame.
	public static void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float fadeDuration, float fadeDelay, Action OnFadeFinish)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("CameraFade", typeof(CameraFade));
			DontDestroyOnLoad(go);
			instance = go.GetComponent<CameraFade>();
		}
		instance.StartCoroutine(Wait(Time.time + fadeDelay + fadeDuration, OnFadeFinish));
	}

	static IEnumerator Wait(float end, Action onFinish)
	{
		do yield return null;
		while (Time.time < end);
		onFinish();
	}
}
