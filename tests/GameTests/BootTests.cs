/*
 * Checks that booting restores the saved language and volumes from disk, keeps input blocked on
 * the first frame and, once the splash is gone, releases input without pausing.
 */
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void BootAppliesSavedOptionsAndUnblocksInput()
	{
		SaveManager.saveFile = new SaveFile();
		SaveManager.saveFile.optionsSaved = true;
		SaveManager.saveFile.language = (int)Language.French;
		SaveManager.saveFile.musicVolume = 0.3f;
		SaveManager.saveFile.sfxVolume = 0.4f;
		SaveManager.saveFile.voicesVolume = 0.5f;
		SaveManager.FileSave();
		// Replacing the in-memory save after writing it means the asserted values can only reach
		// the game through what FileSave stored.
		SaveManager.saveFile = new SaveFile();

		BootScene.Setup();
		Engine.Step();
		Assert.True(CustomInput.blockInputs);
		Engine.Step(150);

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(Language.French, LocalizationDictionary.language);
		Assert.Equal(0.3f, MusicManager.GetVolume());
		Assert.Equal(0.4f, SoundManager.sfxVol);
		Assert.Equal(0.5f, SoundManager.playerVol);
		Assert.False(CustomInput.blockInputs);
		Assert.False(InputParser.pause);
		Assert.Null(GameObject.Find("Splash"));
		Assert.True(GameManager.instance);
	}
}
