/*
 * Acts as one colour-master icon with a cooldown timer. A child "cover" sprite shrinks as the
 * cooldown runs out and flashes when the icon becomes ready. Usable is true only at exactly zero,
 * so Update clamps the timer to 0, and ColourMaster calls Use and GlobalCooldown to restart it.
 */
using UnityEngine;
using System.Collections;

public class ColourMasterGUI : MonoBehaviour {

	public MasterFunctions function;
	public int colorNum = -1;
	public float initialCooldownTime = 4;
	public float cooldownTime = 0;
	public float globalCooldownTime = 0.5f;

	private float cooldown;
	private float currentCooldown;

	private GameManager manager;

	private Transform cover;
	private Color coverColor;
	private Color flashingColor;

	void Start()
	{
		manager = GameManager.instance;
		// The cover ends up as the last descendant returned other than this object.
		foreach(Transform child in GetComponentsInChildren<Transform>())
		{
			if(child != this.transform)
			{
				cover = child;
			}
		}
		// Icons start out cooling down, so nothing can be used right at the beginning.
		cooldown = initialCooldownTime;
		currentCooldown = initialCooldownTime;
		if(cover != null)
		{
			coverColor = cover.gameObject.GetComponent<SpriteRenderer>().color;
		}
		flashingColor = function == MasterFunctions.lightning ? Color.black : Color.white;

		if(GetComponent<SpriteRenderer>() && colorNum > -1)
		{
			// Paint icons are tinted with the colour from GameManager's colorSet at colorNum.
			GetComponent<SpriteRenderer>().color = manager.colorSet[colorNum];
		}
	}

	void Update()
	{
		if(cooldown > 0)
		{
			cooldown -= Time.deltaTime;
			if(cover != null)
			{
				// The height scales with the remaining share, from 0.8 down to 0.05. For example,
				// 2 of 4 seconds left gives 0.05 + 0.5 × 0.75 = 0.425.
				cover.localScale = new Vector3(0.8f, 0.05f+(cooldown/currentCooldown)*0.75f, 1);
			}
			if(cooldown <= 0)
			{
				cooldown = 0;
				if(cover != null)
				{
					cover.localScale = new Vector3(0.8f, 0f, 1);
					StartCoroutine("Flash");
				}
			}
		}
	}
	
	public void Use()
	{
		// A cooldownTime of 0 leaves the icon usable straight away.
		cooldown = cooldownTime;
		currentCooldown = cooldownTime;

		// Using one paint colour also starts the cooldown on every other paint icon that is ready;
		// the Usable check prevents endless recursion, and an icon with no cooldown is skipped, as
		// it stays usable.
		if(function == MasterFunctions.paintBrush)
		{	
			ColourMasterGUI[] icons = FindObjectsOfType(typeof(ColourMasterGUI)) as ColourMasterGUI[];
			foreach(ColourMasterGUI icon in icons)
			{
				if(icon.function == function && icon.cooldownTime > 0 && icon.Usable())
				{
					icon.Use();
				}
			}
		}
	}

	public bool Usable()
	{
		return cooldown == 0;
	}

	public void GlobalCooldown()
	{
		// Only lengthens a cooldown and never shortens a longer one.
		if(cooldown < globalCooldownTime)
		{
			cooldown = globalCooldownTime;
			currentCooldown = globalCooldownTime;
		}
	}

	IEnumerator Flash()
	{
		// Each step checks the cooldown again, so a Use during the flash leaves the cover's new
		// scale alone.
		if(cooldown <= 0)
		{
			cover.transform.localScale = new Vector3(0.8f, 0.8f, 1);
			cover.gameObject.GetComponent<SpriteRenderer>().color = flashingColor;
		}
		yield return new WaitForSeconds(0.1f);
		if(cooldown <= 0)
		{
			cover.transform.localScale = new Vector3(0.8f, 0f, 1);
			cover.gameObject.GetComponent<SpriteRenderer>().color = coverColor;
		}
		yield return new WaitForSeconds(0.05f);
		if(cooldown <= 0)
		{
			cover.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			cover.gameObject.GetComponent<SpriteRenderer>().color = flashingColor;
		}
		yield return new WaitForSeconds(0.1f);
		if(cooldown <= 0)
		{
			cover.transform.localScale = new Vector3(0.8f, 0f, 1);
			cover.gameObject.GetComponent<SpriteRenderer>().color = coverColor;
		}
	}
}
