using UnityEngine;

/// <summary>
/// Example script showing how other game objects can display world-based heads-up display elements (such as health bars).
/// </summary>

[AddComponentMenu("NGUI/Examples/HUD Root")]
public class HUDRoot : MonoBehaviour
{
    /// <summary>
    /// Last HUDRoot to awake. ChatParticipant reads it in Start.
    /// </summary>
    public static GameObject go;

    void Awake()
    {
        go = gameObject;
    }
}
