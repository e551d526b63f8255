// The second part of MenuObjectSettings: which setting a settings menu object changes.
public partial class MenuObjectSettings
{
	public enum Settings
	{
		difficulty,
		rounds,
		music,
		music2,
		powerups,
		palette,
		language,
		fun,
		musicVol,
		sfxVol,
		voicesVol,
		resolution,
		vsync,
		fullscreen,
		quality,
		controlsPlayer,
		controlsType,
		controls
	}
}
