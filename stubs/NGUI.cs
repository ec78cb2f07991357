// Stand-in for NGUI, the UI kit: panels and widgets keep their alpha and text, buttons are behaviours, and
// the tweens reach their value after their time of game time (at once for 0).
using System;
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public float alpha = 1;
}

public class UIPanel : UIRect
{
}

public class UIWidget : UIRect
{
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UI2DSprite : UIWidget
{
}

public class UIButton : MonoBehaviour
{
}

// Shows (forward) or hides the widgets of its own object.
public class UIPlayTween : MonoBehaviour
{
	public void Play (bool forward)
	{
		foreach (UIRect rect in GetComponents<UIRect> ())
			rect.alpha = forward ? 1 : 0;
	}
}

public class UITweener : MonoBehaviour
{
	float duration, elapsed;
	Action<float> sample;

	void Update ()
	{
		elapsed += Time.deltaTime;
		sample (Math.Min (1, elapsed / duration));
		if (elapsed >= duration)
			enabled = false;
	}

	protected static T Begin<T> (GameObject go, float duration, Action<float> sample) where T : UITweener, new()
	{
		T tween = go.GetComponent<T> () ?? go.AddComponent<T> ();
		tween.duration = duration;
		tween.elapsed = 0;
		tween.sample = sample;
		tween.enabled = duration > 0;
		if (duration <= 0)
			sample (1);
		return tween;
	}

	// Fades the panel or widget of the object.
	protected static T Fade<T> (GameObject go, float duration, float alpha) where T : UITweener, new()
	{
		UIRect rect = go.GetComponent<UIRect> ();
		float from = rect.alpha;
		return Begin<T> (go, duration, t => rect.alpha = from + (alpha - from) * t);
	}
}

public class TweenAlpha : UITweener
{
	public static TweenAlpha Begin (GameObject go, float duration, float alpha)
	{
		return Fade<TweenAlpha> (go, duration, alpha);
	}
}

public class TweenPanelAlpha : UITweener
{
	public static TweenPanelAlpha Begin (GameObject go, float duration, float alpha)
	{
		return Fade<TweenPanelAlpha> (go, duration, alpha);
	}
}

public class TweenScale : UITweener
{
	public static TweenScale Begin (GameObject go, float duration, Vector3 scale)
	{
		Vector3 from = go.transform.localScale;
		return Begin<TweenScale> (go, duration, t => go.transform.localScale = new Vector3 (from.x + (scale.x - from.x) * t, from.y + (scale.y - from.y) * t, from.z + (scale.z - from.z) * t));
	}
}

public class TweenPosition : MonoBehaviour
{
}
