using UnityEngine;

public static class HelperController
{
	/// <summary>
	/// Moves the object and every descendant to the layer.
	/// </summary>
	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach(Transform child in go.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}
}
