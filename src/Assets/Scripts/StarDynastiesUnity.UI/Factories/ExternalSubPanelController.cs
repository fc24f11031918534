/*
 * Turns an entity sub-panel into a host for controls supplied by an optional factory. Awake
 * creates a child PanelController, and the Add, tooltip, border and background calls are forwarded
 * to it. Initialization asks the factory for a sub-controller, sizes the sub-panel by that
 * sub-controller's slot count and gives it the draw area minus 28 units of height. Initialization,
 * SetEntity and UpdateContents each take the size the sub-controller returns and write its height
 * to the main panel's LayoutElement. UpdateContents closes the panel through the panel manager
 * once the factory rejects the current entity. Awake must run before initialization because
 * initialization uses MainPanel.
 */
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class ExternalSubPanelController : EntitySubPanel, IEntitySubPanelController
{
	#region Public Fields

	/// <summary>
	/// Created in Awake as a child of this object; every control added through the Add methods
	/// lives inside it.
	/// </summary>
	public PanelController MainPanel;

	#endregion Public Fields

	#region Protected Properties

	/// <summary>
	/// Hides the base Entity with a ViewBase-typed property. Within this class it is set only by
	/// SetEntity, and UpdateContents checks it against the factory.
	/// </summary>
	protected new ViewBase Entity { get; private set; }

	#endregion Protected Properties

	#region Public Properties

	public IEntitySubPanelSubController SubController { get; private set; }
	/// <summary>
	/// Draw area given at initialization, with 28 units taken off its height.
	/// </summary>
	protected Vector2 MainPanelSize { get; private set; }
	public UISize Size
	{
		get
		{
			// Read from the live RectTransform, so it reports the rect as it is now, not the draw
			// area passed at initialization.
			var rectTransform = transform as RectTransform;
			return new UISize(rectTransform.rect.width, rectTransform.rect.height);
		}
	}
	public UIRect Rect
	{
		get => ((RectTransform)transform).rect.ToUIRect();
		// The setter positions the object inside its parent from a rect and does not go through a
		// layout.
		set => UIFactory.SetPositionInFixedParent(gameObject, value.ToRect());
	}

	#endregion Public Properties

	#region Private Fields

	private EntitySubPanelFactory Factory;
	private TooltipController TooltipController;
	private string HelpTopicID;
	/// <summary>
	/// Maps each subscriber to the wrapper delegate registered on the pointer component, so remove
	/// can unsubscribe that exact wrapper. Clicked and PointerEntered share this one map.
	/// </summary>
	private Dictionary<EventHandler<PointerData>, PointerEventHandler> HandlerMap;

	#endregion Private Fields

	#region Public Events

	public event EventHandler<PointerData> Clicked
	{
		add
		{
			// Created on the first subscription to either event.
			if (HandlerMap is null)
				HandlerMap = new Dictionary<EventHandler<PointerData>, PointerEventHandler>();
			// The wrapper passes SubController as the sender in place of Unity's sender and
			// converts PointerEventData to PointerData. SubController is read when the event
			// fires, not when the handler is added.
			var handler = new PointerEventHandler((object o, PointerEventData e) => value(SubController, e.ToPointerData()));
			// The indexer is used instead of Add, so subscribing the same delegate twice does not
			// throw.
			HandlerMap[value] = handler;
			// The click component is attached on the first subscription and reused afterwards.
			gameObject.GetAddComponent<PointerClickHandler>().PointerClicked += handler;
		}
		remove
		{
			// Removing a delegate that has no wrapper in the map changes nothing.
			if (HandlerMap.TryGetValue(value, out var mappedHandler))
			{
				HandlerMap.Remove(value);
				gameObject.GetComponent<PointerClickHandler>().PointerClicked -= mappedHandler;
			}
		}
	}

	public event EventHandler<PointerData> PointerEntered
	{
		add
		{
			if (HandlerMap is null)
				HandlerMap = new Dictionary<EventHandler<PointerData>, PointerEventHandler>();
			var handler = new PointerEventHandler((object o, PointerEventData e) => value(SubController, e.ToPointerData()));
			HandlerMap[value] = handler;
			gameObject.GetAddComponent<PointerEnterHandler>().PointerEntered += handler;
		}
		remove
		{
			if (HandlerMap.TryGetValue(value, out var mappedHandler))
			{
				HandlerMap.Remove(value);
				gameObject.GetComponent<PointerEnterHandler>().PointerEntered -= mappedHandler;
			}
		}
	}

	#endregion Public Events

	#region Protected Methods

	protected override void Awake()
	{
		base.Awake();
		// The preferredHeight set here is replaced by whatever height the sub-controller returns
		// at initialization and on later updates.
		MainPanel = UIFactory.CreateWithComponent<PanelController>(gameObject);
		MainPanel.gameObject.AddLayoutElement(0f, 0f, 0f, 316f, 1000f, 0f);


		// A title click opens a help topic only after SetTitle has stored a topic ID.
		TitleText.ContainerObject.GetAddComponent<PointerClickHandler>()
			.PointerClicked += TitleText_PointerClicked;
	}

	#endregion Protected Methods

	#region Public Methods

	/// <summary>
	/// With no factory the panel gets one slot and no sub-controller. Otherwise the
	/// sub-controller's NumSlots is used. Example: a 400×300 draw area gives the sub-controller
	/// 400×272.
	/// </summary>
	public void InitializeExternalSubPanelController(GameManager gameManager, EntitySubPanelFactory factory, UISize drawArea)
	{


		Factory = factory;
		if (Factory == null)
			SubController = null;
		else SubController = Factory.Create(this);
		InitializeEntitySubPanel(gameManager,
			SubController == null ? 1 : SubController.NumSlots);

		// The main panel gets no sub-controller of its own; its content comes from this panel's
		// SubController.
		MainPanel.InitializePanelController(gameManager, null);
		MainPanelSize = new Vector2(drawArea.Width, drawArea.Height - 28);

		var drawAreaUpdated = new UISize(drawArea.Width, drawArea.Height - 28);
		Debug.Log($"Initialized external panel using draw area of {drawAreaUpdated.ToVector2()}");
		if (SubController != null)
		{
			// this expands the control size (as needed)
			var updatedSize = SubController.Initialize(drawAreaUpdated);
			// Only the height of the returned size is applied; the width is not used.
			var layoutElement = MainPanel.GetComponent<LayoutElement>();
			layoutElement.preferredHeight = updatedSize.Height;
		}
	}

	public override void UpdateContents()
	{
		
		// With no factory nothing is refreshed, and the panel is never closed from here.
		if (Factory != null)
		{
			// An entity the factory rejects closes the panel, and SubController.Update is not
			// called with that entity.
			if (Factory.IsValid(Entity))
			{
				// this updates the control size (as needed)
				var updatedSize = SubController.Update(Entity);
				var layoutElement = MainPanel.GetComponent<LayoutElement>();
				if (layoutElement.preferredHeight != updatedSize.Height)
					layoutElement.preferredHeight = updatedSize.Height;
			}
			else
			{
				GameManager.PanelManager.ClosePanel(this);
			}
		}
	}

	public void SetTitle(LazyText title, LazyText tooltip, string helpTopicID)
	{
		// In the Prototype UI the title is upper-cased, so the object name set below uses the
		// upper-cased text too.
		if (Settings.UIType == Settings.UITypeSetting.Prototype)
			title = LazyText.Get(title.ToString().ToUpper());
		TitleText.SetText(title);
		// A null or empty tooltip leaves the earlier tooltip and HelpTopicID as they were. A topic
		// ID is stored only when a tooltip is given.
		if (tooltip != null && !tooltip.IsEmpty)
		{
			if (string.IsNullOrEmpty(helpTopicID))
			{
				TitleText.SetBackingTooltipText(tooltip);
			}
			else
			{
				HelpTopicID = helpTopicID;
				// The tooltip text advertises the topic, and TitleText_PointerClicked navigates to
				// the same ID when the title is clicked.
				var text = LazyText.Get(tooltip).AppendClickForTopic(helpTopicID);
				TitleText.SetBackingTooltipText(text);
			}
		}
		name = "Entity Sub-Panel (" + title.ToString() + ")";
	}

	public void SetSubTitle(LazyText subTitle)
	{
		if (SubTitleText != null)
			SubTitleText.SetText(subTitle);
	}

	public void SetHelpText(LazyText helpText)
	{
		if (HelpIcon != null)
		{
			// Null help text hides the icon. Otherwise one TooltipController is added on first use
			// and reused for later texts.
			if (helpText == null)
			{
				HelpIcon.gameObject.SetActive(false);
			}
			else
			{
				HelpIcon.gameObject.SetActive(true);
				if (TooltipController == null)
				{
					TooltipController = gameObject.AddComponent<TooltipController>();
					TooltipController.InitializeTooltipController(GameManager);
				}
				TooltipController.SetTooltipText(HelpIcon.gameObject, helpText);
			}

		}
	}

	public void SetTooltip(IControlController control, ViewBase entity)
	{
		MainPanel.SetTooltip(control, entity);
	}

	public void SetTooltip(IControlController control, LazyText tooltipText)
	{
		MainPanel.SetTooltip(control, tooltipText);
	}

	public void ClearTooltip(IControlController control)
	{
		MainPanel.ClearTooltip(control);
	}

	public IPanelController AddPanel(IPanelSubController subController, UIRect rect)
	{
		return MainPanel.AddPanel(subController, rect);
	}

	public IScrollablePanelController AddScrollablePanel(IScrollablePanelSubController subController, UIRect rect)
	{
		return MainPanel.AddScrollablePanel(subController, rect);
	}

	public ICharacterCardController AddCharacterCard(ICharacterCardSubController subController, UIRect rect)
	{
		return MainPanel.AddCharacterCard(subController, rect);
	}

	public IEntityCardController AddEntityCard(IEntityCardSubController subController, UIRect rect)
	{
		return MainPanel.AddEntityCard(subController, rect);
	}

	public ICharacterRibbonController AddCharacterRibbon(ICharacterRibbonSubController subController, UIRect rect)
	{
		return MainPanel.AddCharacterRibbon(subController, rect);
	}


	public ILabelController AddLabel(ILabelSubController subController, UIRect rect, TextType type,
		TextAdjustment adjustment)
	{
		return MainPanel.AddLabel(subController, rect, type, adjustment);
	}

	public IImageController AddImage(IImageSubController subController, UIRect rect)
	{
		return MainPanel.AddImage(subController, rect);
	}

	public IListController AddList(IListSubController subController, UIRect rect, float margin)
	{
		return MainPanel.AddList(subController, rect, margin);
	}

	public IToggleController AddToggle(IToggleSubController subController, UIRect rect)
	{
		return MainPanel.AddToggle(subController, rect);
	}

	public ISliderController AddSlider(ISliderSubController subController, UIRect rect)
	{
		return MainPanel.AddSlider(subController, rect);
	}

	public IButtonController AddButton(IButtonSubController subController, UIRect rect)
	{
		return MainPanel.AddButton(subController, rect);
	}

	public void SetActive(bool isActive)
	{
	}

	public void Release()
	{
		MainPanel.Release();
	}

	/// <summary>
	/// Takes an EntityView and stores it as ViewBase. It resizes right away and then tells
	/// MainPanel through EntitySet. Unlike UpdateContents, it does not ask the factory whether the
	/// entity is valid.
	/// </summary>
	public virtual void SetEntity(EntityView entity)
	{
		Entity = entity;
		if (SubController != null)
		{
			// this updates the control size (as needed)
			var updatedSize = SubController.Update(Entity);
			var layoutElement = MainPanel.GetComponent<LayoutElement>();
			if (layoutElement.preferredHeight != updatedSize.Height)
				layoutElement.preferredHeight = updatedSize.Height;
		}
		MainPanel.EntitySet();
	}

	public void SetBorder(int width, RGBColor color)
	{
		MainPanel.SetBorder(width, color);
	}

	public void SetBackgroundColor(RGBColor color)
	{
		MainPanel.SetBackgroundColor(color);
	}

	#endregion Public Methods

	#region Private Methods

	private void TitleText_PointerClicked(object sender, PointerEventData eventData)
	{
		// Does nothing when SetTitle stored no topic.
		if (!string.IsNullOrEmpty(HelpTopicID))
			GameManager.Codex.NavigateToLoud(HelpTopicID);
	}

	#endregion Private Methods
}
