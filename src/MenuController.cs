/*
 * Runs the main menu. On start it asks AdmobAd for an interstitial ad and makes sure one
 * AudioSource object tagged "Music" exists and survives scene loads. It then sets the sound and
 * music button sprites to match the current volumes. The button handlers switch the global
 * AudioListener volume between 1 and 0 and the music volume between 0.1 and 0, updating each
 * sprite to match. PlayButton swaps the main panel for the loading panel and loads scene index 1.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class MenuController : MonoBehaviour {
	
	public GameObject _MainPanel;
    public GameObject _LoadingPanel;
    public GameObject _HighScoresButton;
	public UISprite _SoundButton;
	public UISprite _MusicButton;
    public GameObject _MusicPrefab;
	
	/// <summary>
	/// Opened by MoreGamesButton.
	/// </summary>
	public string DestinationURL;
    
    private void Start () {

        AdmobAd.Instance().LoadInterstitialAd(true);
        
        // create music if it doesn't exist
        GameObject music = GameObject.FindGameObjectWithTag("Music");
        // The menu is found by tag each time it loads, so music is created only on the first visit
        // and then kept alive by DontDestroyOnLoad.
        if (!music) {
            music = Instantiate(_MusicPrefab) as GameObject;
            DontDestroyOnLoad(music);
            // A new source starts at 0.05, which is quieter than the 0.1 that MusicButton
            // restores. This branch leaves the music sprite as it was set in the editor.
            music.GetComponent<AudioSource>().volume = 0.05f;
        }
        else {
            // Any volume above zero counts as music on.
            if (music.GetComponent<AudioSource>().volume > 0f) {
                _MusicButton.spriteName = "MusicOnButton";
            }
            else {
                _MusicButton.spriteName = "MusicOffButton";
            }
        }

		// Only a volume of exactly 1 shows as on; any other value shows the off sprite.
		if (AudioListener.volume == 1f) {
			_SoundButton.spriteName = "SoundOnButton";
		}
		else {
			_SoundButton.spriteName = "SoundOffButton";
		}
        _HighScoresButton.SetActive(false);
	}

	
	private void Update () {
	}
	
	public void FacebookButton() {
	}
	
	public void TwitterButton() {
	}
    
    public void SoundButton() {
        // Any volume other than exactly 1 is treated as off, so pressing the button sets it to 1.
        if (AudioListener.volume == 1f) {
            AudioListener.volume = 0f;
            _SoundButton.spriteName = "SoundOffButton";
        }
        else {
            AudioListener.volume = 1f;
			_SoundButton.spriteName = "SoundOnButton";
        }
    }
    
    public void MusicButton() {
        GameObject music = GameObject.FindGameObjectWithTag("Music");
        // If no object tagged "Music" exists, the button does nothing and the sprite stays as it
        // is.
        if (music) {
            if (music.GetComponent<AudioSource>().volume > 0f) {
                music.GetComponent<AudioSource>().volume = 0f;
                _MusicButton.spriteName = "MusicOffButton";
            }
            else {
                // Turning music back on uses 0.1, so a source first created at 0.05 comes back
                // louder after off and on.
                music.GetComponent<AudioSource>().volume = 0.1f;
				_MusicButton.spriteName = "MusicOnButton";
            }
        }
    }
	
	public void HighScoresButton() {
	}
	
	public void AchievementsButton() {
	}
	
	public void WatchReplaysButton() {
		
	}
	
	public void MoreGamesButton() {
		Application.OpenURL(DestinationURL);
	}
    
    public void PlayButton() {
        // close the menu
        _MainPanel.SetActive(false);
        // The loading panel stays shown until scene 1 replaces this one.
        _LoadingPanel.SetActive(true);
        Application.LoadLevel(1);
    }
	
}
