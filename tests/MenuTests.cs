/*
 * These tests boot the player without a tap, so the game level's start panel is still showing, and
 * then press menu and game buttons through Game.Do. They check which level loads, that
 * PluginManager and the Music object each stay single across loads, how the sound and music
 * toggles drive volumes and sprite names, the ad request, and the URL that is opened. Game.Log
 * drains the captured Debug lines, so each Contains check sees only the output written since the
 * previous drain.
 */
using UnityEngine;
using Xunit;
using static Game;

public class MenuTests
{
	[Fact]
	public void BootKeepsPluginManagerAndLoadsTheGame()
	{
		Start(tap: false);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Single(Object.FindObjectsOfType<PluginManager>());
		Assert.True(Road._StartPanel.activeSelf);
	}

	[Fact]
	public void MenuAsksForAnAdAndMakesMusicThatOutlivesLoads()
	{
		Start(tap: false);
		// The listener is silenced before the menu loads, so the menu's sound sprite is expected
		// to read off from the start.
		AudioListener.volume = 0;
		Do("click MenuButton");
		Assert.Contains("AdmobAd: load interstitial", Log());
		Assert.Equal("SoundOffButton", Menu._SoundButton.spriteName);
		Assert.False(Menu._HighScoresButton.activeSelf);
		GameObject music = GameObject.FindGameObjectWithTag("Music");
		Assert.True(music.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(0.05f, music.GetComponent<AudioSource>().volume);

		// After Play, the same Music object must still exist, which shows it outlived the level
		// load. Muting it and then going back to the menu checks that no second copy appears and
		// that the music sprite follows the volume.
		Do("click PlayButton");
		Assert.Same(music, GameObject.FindGameObjectWithTag("Music"));
		music.GetComponent<AudioSource>().volume = 0;
		Do("click MenuButton");
		Assert.Single(GameObject.FindGameObjectsWithTag("Music"));
		Assert.Equal("MusicOffButton", Menu._MusicButton.spriteName);
	}

	[Fact]
	public void SoundButtonsToggleTheMasterVolumeAndEverySoundSprite()
	{
		Start(tap: false);
		Do("click ToggleSound");
		Assert.Equal(0, AudioListener.volume);
		Assert.All(Road._SoundButtons, s => Assert.Equal("SoundOffButton", s.spriteName));
		Do("click ToggleSound");
		Assert.Equal(1, AudioListener.volume);
		Assert.All(Road._SoundButtons, s => Assert.Equal("SoundOnButton", s.spriteName));

		Do("click MenuButton", "click SoundButton");
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal("SoundOffButton", Menu._SoundButton.spriteName);
	}

	[Fact]
	public void MusicButtonsToggleTheMusicObjectWhenThereIsOne()
	{
		Start(tap: false);
		Do("click ToggleMusic");
		// No Music object is looked up until the menu has loaded, and this toggle is expected to
		// leave every music sprite name empty.
		Assert.All(Road._MusicButtons, s => Assert.Equal(string.Empty, s.spriteName));

		Do("click MenuButton", "click MusicButton");
		AudioSource music = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();
		Assert.Equal(0, music.volume);
		Assert.Equal("MusicOffButton", Menu._MusicButton.spriteName);
		Do("click PlayButton");
		Assert.All(Road._MusicButtons, s => Assert.Equal("MusicOffButton", s.spriteName));
		Do("click ToggleMusic");
		// Toggling on in the game level sets the volume to 0.1, while the menu started the music
		// at 0.05.
		Assert.Equal(0.1f, music.volume);
		Assert.All(Road._MusicButtons, s => Assert.Equal("MusicOnButton", s.spriteName));
		Do("click ToggleMusic");
		Assert.Equal(0, music.volume);
	}

	[Fact]
	public void MoreGamesOpensTheDestinationUrl()
	{
		Start(tap: false);
		Do("click MenuButton");
		// This drains the menu's load output, so the next check sees only the click's own line.
		Log();
		Do("click MoreGamesButton");
		Assert.Contains("OpenURL " + Menu.DestinationURL, Log());
	}

	[Fact]
	public void PlayAndMenuButtonsShowLoadingAndLoadTheirLevels()
	{
		Start(tap: false);
		GameObject loading = Road._LoadingPanel;
		Do("click MenuButton");
		Assert.True(loading.activeSelf);
		Assert.Equal("Menu", Application.loadedLevelName);

		MenuController menu = Menu;
		Do("click PlayButton");
		Assert.False(menu._MainPanel.activeSelf);
		Assert.True(menu._LoadingPanel.activeSelf);
		Assert.Equal("Game", Application.loadedLevelName);
	}
}
