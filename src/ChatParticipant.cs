/*
 * Spawns the prefab under the shared HUD root, keeps the HUDText found in it, makes it follow this
 * transform and registers with the chat manager if one exists; without a HUD root the component
 * removes itself.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to an object allows it to receive chat messages.
/// </summary>

[AddComponentMenu("NGUI/Examples/Chat Participant")]
public class ChatParticipant : MonoBehaviour
{
    public GameObject prefab;
    public Transform lookAt;

    HUDText mText;

    public HUDText hudText { get { return mText; } }

    void Start()
    {
        if (HUDRoot.go == null)
        {
            Destroy(this);
            return;
        }

        GameObject go = NGUITools.AddChild(HUDRoot.go, prefab);
        mText = go.GetComponentInChildren<HUDText>();

        UIFollowTarget follow = go.AddComponent<UIFollowTarget>();
        follow.target = transform;

        if (ChatManager.instance != null) ChatManager.instance.AddParticipant(this);
    }
}
