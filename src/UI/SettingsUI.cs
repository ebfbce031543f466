/*
 * Sets the music and sound ticks from PlayerPrefs; a missing key reads as 1, which ticks it.
 */
using UnityEngine;

public class SettingsUI : CommonUI
{
	public UICheckbox MusicCheckbox;
	public UICheckbox SoundCheckbox;

	public void Init()
	{
		MusicCheckbox.isChecked = PlayerPrefs.GetInt("Music", 1) == 1;
		SoundCheckbox.isChecked = PlayerPrefs.GetInt("Sound", 1) == 1;
	}
}
