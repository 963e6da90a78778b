using UnityEngine;
using GooglePlayGames;

public class PluginManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Keeps this object alive across the scene load that follows.
        DontDestroyOnLoad (this);
        Application.LoadLevel(1);
	}
}
