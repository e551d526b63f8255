using UnityEngine;

/// <summary>
/// Sits on a player skeleton (the Hue or Val rig, see female) and drives its SkeletonAnimation:
/// which animation plays, chosen by index from the table below, and which costume the skeleton
/// wears. Players, portraits, ghosts and menu figures are tied to a player number through
/// InitializeFromOutside; menus may dress it directly with DressUpAll and costumeOverride.
/// </summary>
public class AnimationSetter : MonoBehaviour
{
	// Animation indexes. Index 0 is Idle; the gallery shows 0, 1 and 21, and a punched-out
	// ghost plays OutFaceFront or OutFaceBack.
	public const int Idle = 0;
	public const int OutFaceFront = 19;
	public const int OutFaceBack = 20;

	// Spine animation names by index, and whether each one loops.
	static readonly string[] animationNames = {
		"Idle", "Run", "SuperSpeed", "Jump", "DoubleJump", "Fall", "Boost",
		"Punch", "PunchUp", "PunchDown", "PunchCharge", "StunFront", "StunBack",
		"Taunt0", "Taunt1", "Taunt2", "Taunt3", "Win", "Lose",
		"OutFaceFront", "OutFaceBack", "Dance"
	};
	static readonly bool[] animationLoops = {
		true, true, true, false, false, true, true,
		false, false, false, true, false, false,
		false, false, false, false, true, true,
		false, false, true
	};

	public bool female; //true on the Val (female) rig, false on the Hue rig
	public string costumeOverride = ""; //costume code worn instead of the given costume ("" for none)

	public bool initialized2 = false; //tied to a player and dressed
	public bool hasSuperPunch = false;

	public Costume costume { get; private set; } //the costume the skeleton wears
	public int currentAnimation { get; private set; } = -1;

	private SkeletonAnimation skeletonAnimation;
	private int playerNum = -1; //the player this skeleton shows
	private Costume pendingCostume;
	private bool initializing;

	void Awake()
	{
		if (skeletonAnimation == null)
		{
			skeletonAnimation = GetComponent<SkeletonAnimation>();
		}
	}

	void Update()
	{
		if (pendingCostume == null && !initializing)
		{
			return;
		}
		ApplyPending();
	}

	/// <summary>
	/// Ties the setter to a skeleton and a player: the skeleton is shown and dressed in that
	/// player's costume and colour, and initialized2 is set once that is done (on the next frame,
	/// or at ForceUpdate).
	/// </summary>
	public void InitializeFromOutside(int playerNum, SkeletonAnimation anim)
	{
		skeletonAnimation = anim;
		anim.GetComponent<Renderer>().enabled = true;
		this.playerNum = playerNum;
		initialized2 = false;
		initializing = true;
		CostumesManager costumesManager = FindCostumesManager();
		if (costumesManager != null)
		{
			pendingCostume = costumesManager.GetCostume(playerNum);
		}
		if (currentAnimation == -1)
		{
			ChangeCurrentAnimation(Idle);
		}
	}

	/// <summary>
	/// Plays animation number anim (see the table) on the skeleton. An index outside the table,
	/// or a name the skeleton's data does not hold, leaves the current animation playing.
	/// </summary>
	public void ChangeCurrentAnimation(int anim)
	{
		if (anim < 0 || anim >= animationNames.Length)
		{
			return;
		}
		currentAnimation = anim;
		if (costumeOverride != "")
		{
			Costume overrideCostume = FindOverrideCostume();
			if (overrideCostume != null && overrideCostume != costume)
			{
				pendingCostume = overrideCostume;
			}
		}
		ApplyAnimation();
	}

	/// <summary>
	/// Puts a costume on the skeleton at once (with or without overrideTimer); superPunch gives it
	/// the super punch look.
	/// </summary>
	public void DressUpAll(Costume costume, bool overrideTimer = false, bool superPunch = false)
	{
		if (costume == null)
		{
			return;
		}
		pendingCostume = costume;
		hasSuperPunch = superPunch;
		ApplyPending();
	}

	/// <summary>
	/// Applies at once whatever is waiting (costume, initialization) and sets the current
	/// animation again, so a change made this frame shows this frame.
	/// </summary>
	public void ForceUpdate()
	{
		ApplyPending();
		ApplyAnimation();
	}

	/// <summary>
	/// Under mimicry the skeleton wears another player's costume; MimicryOverride with the
	/// player's own number ends it.
	/// </summary>
	public void MimicryOverride(int playerNum)
	{
		CostumesManager costumesManager = FindCostumesManager();
		if (costumesManager != null)
		{
			DressUpAll(costumesManager.GetCostume(playerNum), true, hasSuperPunch);
		}
	}

	public void SuperPunch(bool on)
	{
		hasSuperPunch = on;
		if (costume != null)
		{
			DressUpAll(costume, true, on);
		}
	}

	private void ApplyPending()
	{
		if (pendingCostume != null)
		{
			costume = pendingCostume;
			pendingCostume = null;
		}
		if (initializing && skeletonAnimation != null)
		{
			Tint();
			initializing = false;
			initialized2 = true;
		}
	}

	// The player's colour, as CostumesManager.WearCostume gives it; CLON stays untinted.
	private void Tint()
	{
		CostumesManager costumesManager = FindCostumesManager();
		if (costumesManager == null || playerNum < 0 || skeletonAnimation.skeleton == null)
		{
			return;
		}
		Color color = (costume != null && costume.code == "CLON") ? Color.white : costumesManager.GetColor(playerNum);
		skeletonAnimation.skeleton.R = color.r;
		skeletonAnimation.skeleton.G = color.g;
		skeletonAnimation.skeleton.B = color.b;
		skeletonAnimation.skeleton.A = color.a;
	}

	private void ApplyAnimation()
	{
		if (skeletonAnimation == null || currentAnimation < 0)
		{
			return;
		}
		string animationName = animationNames[currentAnimation];
		Spine.Skeleton skeleton = skeletonAnimation.skeleton;
		if (skeleton != null && skeleton.Data != null && skeleton.Data.FindAnimation(animationName) == null)
		{
			return;
		}
		skeletonAnimation.loop = animationLoops[currentAnimation];
		skeletonAnimation.AnimationName = animationName;
	}

	private Costume FindOverrideCostume()
	{
		CostumesManager costumesManager = FindCostumesManager();
		return costumesManager != null ? costumesManager.GetCostume(costumeOverride, female) : null;
	}

	private CostumesManager FindCostumesManager()
	{
		if (GameManager.instance != null && GameManager.instance.GetComponent<CostumesManager>() != null)
		{
			return GameManager.instance.GetComponent<CostumesManager>();
		}
		return FindObjectOfType<CostumesManager>();
	}
}
