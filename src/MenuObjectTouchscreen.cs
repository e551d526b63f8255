/*
 * Forwards pointer hover and touch input on a menu element to its MenuObject. Start caches a
 * MenuObjectGallery or MenuObjectSettings from menuObject according to screen, so gallery and
 * volume screens need Start to have run before input arrives. OnMouseOver moves selection to
 * menuObject, and Touched performs the screen's action.
 */
using UnityEngine;

public class MenuObjectTouchscreen : MonoBehaviour
{
	private void Start()
	{
		// Only the volume slider caches the settings component and only gallery screens cache the
		// gallery one; other screens cache nothing.
		if (this.screen != MenuObjectTouchScenes.VolumeSlider)
		{
			switch (this.screen)
			{
			case MenuObjectTouchScenes.GalleryBack:
			case MenuObjectTouchScenes.GalleryRecords:
			case MenuObjectTouchScenes.GalleryArt:
			case MenuObjectTouchScenes.GalleryCharCharacter:
			case MenuObjectTouchScenes.GalleryCharColour:
			case MenuObjectTouchScenes.GalleryCharAnimation:
				this.galleryObject = this.menuObject.GetComponent<MenuObjectGallery>();
				break;
			}
		}
		else
		{
			this.settingsObject = this.menuObject.GetComponent<MenuObjectSettings>();
		}
	}

	private void OnMouseOver()
	{
		// Hover is ignored while ClickCheck's cooldown runs, and an onlyByMaster element responds
		// only on the master client.
		if (ClickCheck.clickCooldown <= 0f && (!this.onlyByMaster || PhotonNetwork.isMasterClient))
		{
			if (!this.menuObject.selected && this.menuObject.onTouchSelect)
			{
				// If another item is selected, selection jumps from it to this one as a left move;
				// otherwise this item is selected directly.
				if (MenuObject.GetCurrSelected() != null && MenuObject.GetCurrSelected() != this.menuObject)
				{
					MenuObject.GetCurrSelected().Jump(this.menuObject.gameObject, directions.left);
				}
				else
				{
					this.menuObject.Select(null);
				}
			}
			// Hovering a character gallery column also sets that column's state forward: 0
			// character, 1 colour, 2 animation.
			switch (this.screen)
			{
			case MenuObjectTouchScenes.GalleryCharCharacter:
				this.galleryObject.SetCharState(0, directions.forward);
				break;
			case MenuObjectTouchScenes.GalleryCharColour:
				this.galleryObject.SetCharState(1, directions.forward);
				break;
			case MenuObjectTouchScenes.GalleryCharAnimation:
				this.galleryObject.SetCharState(2, directions.forward);
				break;
			}
		}
	}

	public void Touched()
	{
		// GalleryThumbnails does nothing here; Settings forces a direction and then activates,
		// while OnlineKey only forces the direction.
		switch (this.screen)
		{
		case MenuObjectTouchScenes.GalleryThumbnails:
			break;
		case MenuObjectTouchScenes.OnlineKey:
			this.menuObject.ForceDirection(this.direction);
			break;
		case MenuObjectTouchScenes.Settings:
			this.menuObject.ForceDirection(this.direction);
			this.menuObject.ActivateByForce();
			break;
		case MenuObjectTouchScenes.VolumeSlider:
			// Sets the slider element's fixed value as the volume.
			this.settingsObject.ForceVolume(this.value);
			break;
		case MenuObjectTouchScenes.GalleryRecords:
			this.menuObject.ForceJump(this.direction, null);
			break;
		case MenuObjectTouchScenes.GalleryArt:
			this.galleryObject.NextByForce();
			break;
		case MenuObjectTouchScenes.GalleryCharCharacter:
			this.galleryObject.SetCharState(0, this.direction);
			break;
		case MenuObjectTouchScenes.GalleryCharColour:
			this.galleryObject.SetCharState(1, this.direction);
			break;
		case MenuObjectTouchScenes.GalleryCharAnimation:
			this.galleryObject.SetCharState(2, this.direction);
			break;
		case MenuObjectTouchScenes.GalleryBack:
			this.galleryObject.ForceJump(directions.back, this.galleryObject.GetCaller());
			break;
		}
	}

	public MenuObjectTouchScenes screen;

	public directions direction;

	public MenuObject menuObject;

	public MenuObject menuObject2;

	public float value;

	public bool onlyByMaster;

	private MenuObjectGallery galleryObject;

	private MenuObjectSettings settingsObject;
}
