// The touchscreen menu a MenuObjectTouchscreen belongs to.
public enum MenuObjectTouchScenes
{
	Settings,
	OnlineKey,
	VolumeSlider,
	GalleryBack,
	GalleryThumbnails,
	GalleryArt,
	GalleryRecords,
	GalleryCharCharacter,
	GalleryCharColour,
	GalleryCharAnimation
}
