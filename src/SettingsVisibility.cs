/*
 * Shows one chosen setting per element. Each frame Update reads that setting into a text string,
 * slides a volume knob along local x, or recolours palette sample sprites. Text goes to the
 * LocalizedText only when it differs from the last write.
 */
using UnityEngine;

public enum Settings
{
	difficulty,
	rounds,
	music,
	powerups,
	language,
	fun,
	resolution,
	vsync,
	fullscreen,
	quality,
	controlsPlayer,
	controlsType,
	musicVol,
	sfxVol,
	voicesVol,
	palette
}

public class SettingsVisibility : MonoBehaviour 
{
	public Settings getInfoFrom;
	public SpriteRenderer[] paletteSprites1;
	public SpriteRenderer[] paletteSprites2;
	public float sliderXAtZero;
	public float sliderXAtOne;

	private string prevText = "";
	private string currText = "";
	private LocalizedText myText;
	private Vector3 zeroPos;
	private float zeroToOne;

	private void Start() 
	{
		myText = GetComponent<LocalizedText>();
		// Y and z come from the starting local position, so only x moves with volume.
		zeroPos = new Vector3(sliderXAtZero, transform.localPosition.y, transform.localPosition.z);
		// For example, sliderXAtZero -2 and sliderXAtOne 2 give a span of 4, so a volume of 0.25
		// places the knob at x -1.
		zeroToOne = sliderXAtOne - sliderXAtZero;
	}

	private void Update()
	{
		switch (getInfoFrom)
		{
		case Settings.difficulty:
			currText = MenuObjectSettings.difficulty.ToString();
			break;
		case Settings.rounds:
			currText = MenuObjectSettings.rounds.ToString();
			break;
		case Settings.music:
			currText = MenuObjectSettings.music.ToString();
			break;
		case Settings.powerups:
			currText = MenuObjectSettings.powerups.ToString();
			break;
		case Settings.language:
			currText = LocalizationDictionary.language.ToString();
			break;
		case Settings.fun:
			currText = MenuObjectSettings.fun.ToString();
			break;
		case Settings.resolution:
			currText = QualityControl.GetResolution();
			break;
		case Settings.vsync:
			currText = QualityControl.GetVSyncString();
			break;
		case Settings.fullscreen:
			currText = QualityControl.GetFullscreenString();
			break;
		case Settings.quality:
			currText = QualityControl.GetQuality();
			break;
		case Settings.controlsPlayer:
			// The zero-based player index is shown one-based, so 0 becomes player1.
			currText = "player" + (MenuObjectSettings.controlsPlayer + 1).ToString();
			break;
		case Settings.controlsType:
			currText = MenuObjectSettings.controlsType ? "controller" : "keyboard";
			break;
		case Settings.musicVol:
			// Volume cases leave currText unchanged, so no text is written for them.
			transform.localPosition = zeroPos + new Vector3(zeroToOne * MenuObjectSettings.musicVolume, 0, 0);
			break;
		case Settings.sfxVol:
			transform.localPosition = zeroPos + new Vector3(zeroToOne * MenuObjectSettings.sfxVolume, 0, 0);
			break;
		case Settings.voicesVol:
			transform.localPosition = zeroPos + new Vector3(zeroToOne * MenuObjectSettings.voicesVolume, 0, 0);
			break;
		case Settings.palette:
		{
			if (paletteSprites1.Length > 0)
			{
				// Shuffle shows a fixed pick of two colours from each of palettes 1 to 4 instead
				// of one palette.
				if (MenuObjectSettings.palette == ColourPalette.shuffle)
				{
					paletteSprites1[0].color = GameManager.instance.colourPalettes[1].colours[0];
					paletteSprites2[0].color = GameManager.instance.colourPalettes[1].colours[2];
					
					paletteSprites1[1].color = GameManager.instance.colourPalettes[3].colours[0];
					paletteSprites2[1].color = GameManager.instance.colourPalettes[3].colours[1];
					
					paletteSprites1[2].color = GameManager.instance.colourPalettes[2].colours[2];
					paletteSprites2[2].color = GameManager.instance.colourPalettes[2].colours[3];
					
					paletteSprites1[3].color = GameManager.instance.colourPalettes[4].colours[2];
					paletteSprites2[3].color = GameManager.instance.colourPalettes[4].colours[3];
				}
				else
				{
					// Otherwise both sprite rows get the selected palette's first four colours.
					// Each array therefore needs at least four entries, and the enum value must
					// index colourPalettes.
					for (int i = 0; i < 4; i ++)
					{
						paletteSprites1[i].color = GameManager.instance.colourPalettes[(int)MenuObjectSettings.palette].colours[i];
						paletteSprites2[i].color = GameManager.instance.colourPalettes[(int)MenuObjectSettings.palette].colours[i];
					}
				}
			}
		}
			break;
		}

		// Comparing with prevText limits Write calls to frames where the text changed, so a
		// setting that reads as empty is never written.
		if (myText && prevText != currText)
		{
			myText.Write(currText);
			prevText = currText;
		}
	}
}
