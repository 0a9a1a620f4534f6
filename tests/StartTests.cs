/*
 * Boots a fresh program and checks the splash handed over to the main menu: scene 1 loaded, the
 * game instance present, and the first launch logged and saved.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashHandsOverToTheMainMenu()
	{
		// Boots scene 0, then waits 8 s; the log holds what both the boot and the wait printed.
		string log = Session.ToMainMenu();
		string screen = Session.Do("print");
		Assert.NotNull(CGame.Instance);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("[flurry] first_launch", log);
		Assert.Contains("p_mainMenuGUI(Clone)", screen);
		Assert.Contains("btn_facebook_connect", screen);
		Assert.DoesNotContain("LoadingGUI", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("FirstAppLaunch", 0));
	}
}
