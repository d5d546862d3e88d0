// Stand-in for the NGUI plug-in's widgets: they keep their values; nothing is drawn.
using System.Collections;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UISprite : MonoBehaviour
{
	public string spriteName = "";
}

public class UIInput : MonoBehaviour
{
	public string value = "";
}

public class UIToggle : MonoBehaviour
{
	public bool startsActive;
	public bool value;

	void Start()
	{
		value = startsActive;
	}

	// A tap checks it and unchecks the toggles beside it.
	void OnClick()
	{
		foreach (Transform sibling in transform.parent)
		{
			UIToggle toggle = sibling.GetComponent<UIToggle>();
			if (toggle != null) toggle.value = false;
		}
		value = true;
	}
}

public class UIGrid : MonoBehaviour
{
	// Orders its children by name, as a sorted grid.
	public void Reposition()
	{
		// No positions are set here, whereas NGUI's Reposition also lays the children out in rows
		// and columns.
		transform.children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
	}
}

public class TweenAlpha : MonoBehaviour
{
	public GameObject eventReceiver;
	public string callWhenFinished;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>() ?? (TweenAlpha)go.AddComponent(typeof(TweenAlpha));
		tween.eventReceiver = null;
		tween.callWhenFinished = null;
		tween.StartCoroutine(tween.Play(go.GetComponent<UIPanel>(), duration, alpha));
		return tween;
	}

	IEnumerator Play(UIPanel panel, float duration, float alpha)
	{
		float from = panel.alpha, start = Time.time;
		do
		{
			yield return null;
			panel.alpha = Mathf.Lerp(from, alpha, (Time.time - start) / duration);
		} while (Time.time < start + duration);
		if (eventReceiver != null && callWhenFinished != null) eventReceiver.SendMessage(callWhenFinished);
	}
}
