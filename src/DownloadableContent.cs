// The downloadable content packs. none (0) means "no pack needed".
public enum DownloadableContent
{
	none,
	winterPack,
	professionalPack,
	animePack,
	steampunkPack,
	spaceAdventure,
	lilac
}
