// Replacements for the HUD Text kit (HUDText, ChatManager): entries are kept as text, nothing is
// drawn. An entry stays for its stay time, then one second while it would fade.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	public class Entry
	{
		public string text;
		public Color color;
		public float expires;
	}

	public readonly List<Entry> entries = new List<Entry>();
	float time;

	/// <summary>A number shows with its sign ("+25"); anything else as it is.</summary>
	public void Add(object obj, Color c, float stayDuration)
	{
		string text = obj is float f ? (f > 0 ? "+" : string.Empty) + Mathf.RoundToInt(f) : obj.ToString();
		entries.Add(new Entry { text = text, color = c, expires = time + stayDuration + 1 });
	}

	void Update()
	{
		time += Time.unscaledDeltaTime;
		entries.RemoveAll(e => e.expires <= time);
	}
}

public class ChatManager : MonoBehaviour
{
	public static ChatManager instance;
	public readonly List<ChatParticipant> participants = new List<ChatParticipant>();

	void Awake() { instance = this; }

	public void AddParticipant(ChatParticipant participant) { participants.Add(participant); }
}
