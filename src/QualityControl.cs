using UnityEngine;

/// <summary>
/// Video settings for the options menu. The menu changes pending values (resolution, quality level,
/// vsync, fullscreen); ApplySettings puts them on the screen and RestoreSettings drops them and takes
/// back what the screen has now. Quality and vsync are kept in PlayerPrefs, since the engine keeps
/// only the screen mode itself.
/// </summary>
public static class QualityControl
{
	private static Resolution[] resolutions = new Resolution[0];
	private static int resolution = 0;
	private static int quality = 0;
	private static bool vSync = false;
	private static bool fullScreen = false;

	public static void Init()
	{
		resolutions = Screen.resolutions;
		if (resolutions == null)
			resolutions = new Resolution[0];
		if (PlayerPrefs.HasKey("QualityLevel"))
		{
			int savedQuality = PlayerPrefs.GetInt("QualityLevel");
			if (savedQuality >= 0 && savedQuality < QualityCount())
				QualitySettings.SetQualityLevel(savedQuality);
		}
		if (PlayerPrefs.HasKey("VSync"))
			QualitySettings.vSyncCount = PlayerPrefs.GetInt("VSync") > 0 ? 1 : 0;
		RestoreSettings();
	}

	public static void ApplySettings()
	{
		if (resolutions.Length > 0)
			Screen.SetResolution(resolutions[resolution].width, resolutions[resolution].height, fullScreen);
		else
			Screen.fullScreen = fullScreen;
		// The quality level brings its own vsync, so vsync is set after it.
		if (QualityCount() > 0)
			QualitySettings.SetQualityLevel(quality);
		QualitySettings.vSyncCount = vSync ? 1 : 0;
		PlayerPrefs.SetInt("QualityLevel", quality);
		PlayerPrefs.SetInt("VSync", vSync ? 1 : 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Pending values become the current ones again; the resolution is the listed one that matches
	/// the screen, else the largest.
	/// </summary>
	public static void RestoreSettings()
	{
		fullScreen = Screen.fullScreen;
		vSync = QualitySettings.vSyncCount > 0;
		quality = QualitySettings.GetQualityLevel();
		resolution = resolutions.Length > 0 ? resolutions.Length - 1 : 0;
		int width = Screen.width;
		int height = Screen.height;
		if (fullScreen || width <= 0 || height <= 0)
		{
			width = Screen.currentResolution.width;
			height = Screen.currentResolution.height;
		}
		for (int i = 0; i < resolutions.Length; i++)
		{
			if (resolutions[i].width == width && resolutions[i].height == height)
				resolution = i;
		}
	}

	public static void ModResolution(int change)
	{
		if (resolutions.Length > 0)
			resolution = Wrap(resolution + change, resolutions.Length);
	}

	public static void ModQuality(int change)
	{
		if (QualityCount() > 0)
			quality = Wrap(quality + change, QualityCount());
	}

	public static void ToggleVSync()
	{
		vSync = !vSync;
	}

	public static void ToggleFullScreen()
	{
		fullScreen = !fullScreen;
	}

	public static string GetResolution()
	{
		if (resolutions.Length == 0)
			return Screen.width + " x " + Screen.height;
		return resolutions[resolution].width + " x " + resolutions[resolution].height;
	}

	public static string GetVSyncString()
	{
		return vSync ? "on" : "off";
	}

	public static string GetFullscreenString()
	{
		return fullScreen ? "on" : "off";
	}

	public static string GetQuality()
	{
		if (quality >= 0 && quality < QualityCount())
			return QualitySettings.names[quality];
		return quality.ToString();
	}

	private static int QualityCount()
	{
		return QualitySettings.names == null ? 0 : QualitySettings.names.Length;
	}

	private static int Wrap(int value, int count)
	{
		return ((value % count) + count) % count;
	}
}
