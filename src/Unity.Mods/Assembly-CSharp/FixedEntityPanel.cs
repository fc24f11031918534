/*
 * Turns the entity panel into a standalone canvas with raycasting and a dark blurred background;
 * its initializer only forwards to the base setup.
 */
using System;
using Telmetra.StarDynasties.Engine.Definitions;
using UnityEngine;
using UnityEngine.UI;

internal class FixedEntityPanel : EntityPanel
{
	protected override void Awake()
	{
		((UnityEngine.Object)base.gameObject).name = "Entity Panel";
		// Adds a RectTransform only when one is missing, since a GameObject holds just one
		// transform.
		if ((UnityEngine.Object)base.gameObject.GetComponent<RectTransform>() == (UnityEngine.Object)null)
		{
			base.gameObject.AddComponent<RectTransform>();
		}
		base.gameObject.AddComponent<Canvas>();
		base.gameObject.AddComponent<GraphicRaycaster>();
		base.gameObject.AddComponent<Image>().material = UIFactory._DarkBlur;
	}

	public void InitializeFixedEntityPanel(GameManager gameManager)
	{
		InitializeEntityPanel(gameManager);
	}
}
