/*
 * These tests drive menu items through a simulated engine: they build items with helper factories,
 * link them by their right, down, next and back fields, feed key presses, mouse clicks and hover
 * messages, step frames, then check selection, camera position, sound pitches, colours, positions
 * and the quit or level-load state. Each test begins with Boot and ends by asserting that no
 * exceptions were recorded.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuAndControlsTests : GameTest
{
	/// <summary>
	/// Creates an object with component T through Make, runs the optional setup on that component
	/// inside Make's callback, and returns the component.
	/// </summary>
	static T Item<T>(string name, Action<T> setup = null) where T : Component
	{
		return Make(name, go => setup?.Invoke(go.GetComponent<T>()), typeof(T)).GetComponent<T>();
	}

	/// <summary>
	/// A ten-second mono clip (441000 samples at 44100 Hz) is registered under "Sound/" plus the
	/// path, so Pitches can later find sources playing this exact instance.
	/// </summary>
	static AudioClip Clip(string path)
	{
		AudioClip clip = AudioClip.Create(path, 441000, 1, 44100, false);
		Engine.Register("Sound/" + path, clip);
		return clip;
	}

	/// <summary>
	/// Returns the pitch of each AudioSource in the scene whose clip is this one, so the array
	/// length counts how many times it was played.
	/// </summary>
	static float[] Pitches(AudioClip clip) =>
		UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.clip == clip).Select(s => s.pitch).ToArray();

	[Fact]
	public void ArrowsMoveTheSelectionAndNextBackActivateIt()
	{
		Boot();
		AudioClip scroll = Clip("GUI/MenuScroll"), select = Clip("GUI/MenuSelect"), deselect = Clip("GUI/MenuDeselect");
		MenuObject c = Item<MenuObject>("C");
		// Items are created in the order C, D, B, A because each setup links to an object that
		// must already exist; C's next is set afterwards since D did not yet exist when C was
		// made.
		MenuObject d = Item<MenuObject>("D", m => m.back = c.gameObject);
		c.next = d.gameObject;
		MenuObject b = Item<MenuObject>("B", m => { m.right = c.gameObject; m.cameraPos = new Vector3(5, 0, -10); });
		MenuObject a = Item<MenuObject>("A", m => { m.selected = true; m.right = b.gameObject; m.down = c.gameObject; });

		// Right wins over down; the first press moves at once, holding repeats after 0.75 s.
		Engine.Hold(KeyCode.RightArrow);
		Engine.Hold(KeyCode.DownArrow);
		// With both arrows held, one immediate move goes right from A to B, moves the camera to
		// B's cameraPos and plays one scroll sound at pitch 0.95.
		Engine.Step(8);
		Assert.True(b.selected);
		Assert.False(a.selected);
		Assert.Equal(new Vector3(5, 0, -10), Camera.main.transform.position);
		Assert.Equal(new[] { 0.95f }, Pitches(scroll));
		Engine.Hold(KeyCode.DownArrow, false);
		// Right stays held: these 30 frames fall short of the repeat delay, and the next 20 pass
		// it, so the selection repeats right from B to C.
		Engine.Step(30);
		Assert.True(b.selected);
		Engine.Step(20);
		Assert.True(c.selected);
		Engine.Hold(KeyCode.RightArrow, false);
		Engine.Step(10);

		// Z follows C's next link to D and plays the select sound.
		Engine.Press(KeyCode.Z);
		Engine.Step(10);
		Assert.True(d.selected);
		Assert.Single(Pitches(select));
		// C follows D's back link to C and plays the deselect sound.
		Engine.Press(KeyCode.C);
		Engine.Step(10);
		Assert.True(c.selected);
		Assert.Single(Pitches(deselect));
		// Return and Escape on C, which has neither next nor back set, leave C selected, and
		// together they add one more deselect sound.
		Engine.Press(KeyCode.Return);
		Engine.Step(10);
		Engine.Press(KeyCode.Escape);
		Engine.Step(10);
		Assert.True(c.selected);
		Assert.Equal(2, Pitches(deselect).Length);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ItemsActivateByThemselvesJumpToMenuQuitAndIdleBackToLogo()
	{
		Boot();
		MenuObjectExit exit = Item<MenuObjectExit>("Exit", m => m.activateWithMenuNext = true);
		MenuObject first = Item<MenuObject>("First", m => { m.afterXSeconds = exit.gameObject; m.XSeconds = 0.5f; });
		MenuObjectJumpToMenu tutorial = Item<MenuObjectJumpToMenu>("Tutorial", m => {
			m.selected = true; m.activateAutomatically = true; m.autoDelay = 0.2f; m.selectedFirst = first.gameObject; });
		// The tutorial activates itself after its 0.2 s delay and jumps to First; First then
		// selects Exit once its 0.5 s pass.
		Engine.Step(5);
		Assert.True(tutorial.selected);
		Engine.Step(10);
		Assert.True(first.selected);
		Assert.False(tutorial.selected);
		Engine.Step(30);
		Assert.True(exit.selected);
		Assert.False(Engine.QuitRequested);
		Engine.Press(KeyCode.Return);
		Engine.Step();
		Assert.True(Engine.QuitRequested);

		// A transition is given before the idle restart loads a level, and Exit is deselected so
		// only the idle item stays selected.
		GameManager.instance.transition = TransitionPrefab();
		exit.selected = false;
		Item<MenuObject>("Idle", m => { m.selected = true; m.restartGameAfter = 0.5f; });
		Engine.Step(200);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// Places the item at the given point and adds a BoxCollider so a click at that point can find
	/// it.
	/// </summary>
	static T At<T>(T item, float x, float y) where T : Component
	{
		item.transform.position = new Vector3(x, y, 0);
		item.gameObject.AddComponent<BoxCollider>();
		return item;
	}

	/// <summary>
	/// Presses the mouse at the item's screen position for one frame, then releases it and lets
	/// three frames pass.
	/// </summary>
	static void Click(Component item)
	{
		Engine.SetMouse(Camera.main.WorldToScreenPoint(item.transform.position), true);
		Engine.Step();
		Engine.SetMouse(Vector3.zero, false);
		Engine.Step(3);
	}

	[Fact]
	public void ClicksAndHoverSelectAndActivateMenuItems()
	{
		Boot();
		Camera.main.gameObject.AddComponent<ClickCheck>();
		MenuObject u = Item<MenuObject>("U");
		MenuObject t = Item<MenuObject>("T", m => m.right = u.gameObject);
		MenuObjectExit exit = At(Item<MenuObjectExit>("Exit"), 0, 0);
		At(Item<MenuObject>("S", m => m.selected = true), -5, 0);
		MenuObjectTouchscreen hover = At(Item<MenuObjectTouchscreen>("Hover", p => { p.screen = MenuObjectTouchScenes.OnlineKey; p.menuObject = t; }), 5, 0);
		MenuObjectTouchscreen arrow = At(Item<MenuObjectTouchscreen>("Arrow", p => {
			p.screen = MenuObjectTouchScenes.GalleryRecords; p.direction = directions.right; p.menuObject = t; }), 0, -5);
		Engine.Step(12);

		// A first click selects, a second activates.
		Click(exit);
		Assert.True(exit.selected);
		Assert.False(Engine.QuitRequested);
		Click(exit);
		Assert.True(Engine.QuitRequested);

		// Hovering a touch proxy selects the item it fronts; a click on it acts for that selected item.
		Engine.SendMessageTo(hover.gameObject, "OnMouseOver");
		Assert.True(t.selected);
		Assert.False(exit.selected);
		// The arrow proxy's right direction acts on the item now selected, T, moving the selection
		// to U.
		Click(arrow);
		Assert.True(u.selected);

		SpriteRenderer tint = Make("Tint", go => go.GetComponent<MouseOverVisibility>().colourWhenSelected = Color.red,
			typeof(SpriteRenderer), typeof(MouseOverVisibility)).GetComponent<SpriteRenderer>();
		Engine.Step();
		Engine.SendMessageTo(tint.gameObject, "OnMouseOver");
		Engine.Step();
		// The tint shows red on the frame after hovering and turns transparent the frame after
		// that, when no new hover arrives.
		Assert.Equal(Color.red, tint.color);
		Engine.Step();
		Assert.Equal(new Color(0, 0, 0, 0), tint.color);
		HoldBackTouch back = Item<HoldBackTouch>("Back", h => h.selectedSprite = tint);
		Engine.Step();
		Engine.SendMessageTo(back.gameObject, "OnMouseDown");
		Assert.True(GameManager.instance.GetComponent<CostumesManager>().touchBackStart);
		Assert.Empty(Engine.Exceptions);
	}

	static SpriteRenderer Shows(string name, Action<MenuVisibility> setup) =>
		Make(name, go => setup(go.GetComponent<MenuVisibility>()), typeof(SpriteRenderer), typeof(MenuVisibility)).GetComponent<SpriteRenderer>();

	[Fact]
	public void TheModePicksItemAndSpriteAndTheSelectionDecidesWhatShows()
	{
		Boot();
		GameManager.instance.gameMode = 2;
		MenuObject one = Item<MenuObject>("One");
		MenuObject two = Item<MenuObject>("Two", m => m.left = one.gameObject);
		// With game mode 2, the pick selects Two, the second entry of the array.
		Item<SelectByGameMode>("Pick", p => p.gotos = new[] { one, two });
		Sprite versus = new Sprite();
		SpriteRenderer icon = Make("Icon", go => { go.GetComponent<GamemodeSprite>().gameModeNum = 2; go.GetComponent<GamemodeSprite>().otherSprite = versus; },
			typeof(SpriteRenderer), typeof(GamemodeSprite)).GetComponent<SpriteRenderer>();
		SpriteRenderer label = Shows("Label", v => {
			v.lookAt = two.gameObject; v.moveWhenSelect = true; v.visibleInGameModes = new[] { 1, 2 };
			v.colourWhenSelected = Color.red; v.colourWhenUnselected = Color.white; });
		SpriteRenderer hint = Shows("Hint", v => { v.lookAt = two.gameObject; v.invisibleWhenUnselected = true; });
		SpriteRenderer arenaOnly = Shows("ArenaOnly", v => { v.lookAt = two.gameObject; v.visibleInGameModes = new[] { 3 }; });
		Engine.Step(20);
		Assert.True(two.selected);
		Assert.False(one.selected);
		Assert.Same(versus, icon.sprite);
		Assert.Equal(Color.red, label.color);
		// Label moves to (0.5, 0.5, 0) while Two is selected and returns to zero once the
		// selection leaves it.
		Assert.Equal(new Vector3(0.5f, 0.5f, 0), label.transform.position);
		Assert.True(label.enabled && hint.enabled);
		Assert.False(arenaOnly.enabled);

		Engine.Press(KeyCode.LeftArrow);
		Engine.Step(5);
		Assert.True(one.selected);
		Assert.Equal(Color.white, label.color);
		Assert.Equal(Vector3.zero, label.transform.position);
		Assert.False(hint.enabled);
		Assert.Empty(Engine.Exceptions);
	}
}
