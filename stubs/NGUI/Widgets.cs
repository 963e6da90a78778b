// Replacements for the NGUI widgets the scripts use: each holds what it shows, and nothing is
// drawn. Tweens run in unscaled time, as NGUI's do by default.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
}

public class UISprite : MonoBehaviour
{
	public string spriteName = string.Empty;
}

public class UISlider : MonoBehaviour
{
	public float value;
}

/// <summary>Moves its object's localPosition from `from` to `to` over `duration` (PlayForward) and back (PlayReverse).</summary>
public class TweenPosition : MonoBehaviour
{
	public Vector3 from, to;
	public float duration = 1;
	float factor;
	float direction;

	public void PlayForward() { direction = 1; }
	public void PlayReverse() { direction = -1; }

	void Update()
	{
		factor = Mathf.Clamp(factor + direction * Time.unscaledDeltaTime / duration, 0, 1);
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

/// <summary>Runs `value` from `from` to `to` over `duration` once played.</summary>
public class TweenAlpha : MonoBehaviour
{
	public float from = 1, to = 1;
	public float duration = 1;
	public float value = 1;
	float factor;
	bool playing;

	public void ResetToBeginning()
	{
		factor = 0;
		value = from;
	}

	public void Play() { playing = true; }

	void Update()
	{
		if (playing)
		{
			factor = Mathf.Clamp(factor + Time.unscaledDeltaTime / duration, 0, 1);
			value = Mathf.Lerp(from, to, factor);
		}
	}
}

public static class NGUITools
{
	/// <summary>A copy of the prefab under the parent, at local zero, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.layer = parent.layer;
		return go;
	}
}

/// <summary>Keeps its object at the target's position.</summary>
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;

	void LateUpdate()
	{
		if (target)
		{
			transform.position = target.position;
		}
	}
}
