using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vectrosity;

using Telmetra.StarDynasties.FrontEnd.Logging;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.SocialRank;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;

using log4net;
using Telmetra.StarDynasties.UnityClient.UI.ViewManagement;

internal class PortraitController : PooledGalaxyUpdateLinkedBehaviour,
IHoveredEntityChangedHandler
{
	
	// Do NOT add fields with values to this class; it belongs to an
	// object pool and is initialized before object creation, losing
	// whatever values it had when it was constructed. Add an Initialize
	// method if there are things to set on creation, and call that from
	// the thing getting the object from the pool.
	#region Initializers and other things that run few times per application run.
		
		private static readonly ILog Log = LogManager.GetLogger(typeof(PortraitController));
		
		void Awake()
		{
			// Add RectTransform if it's not there.
			if (gameObject.GetComponent<RectTransform>() == null)
			{
				gameObject.AddComponent<RectTransform>();
			}
			
			// Add a LayoutElement
			LayoutElement = gameObject.AddComponent<LayoutElement>();
			
			// Prepare materials we'll be using.
			SkinMaterial = new Material(Shader.Find("Custom/SkinShader"));
			HairMaterial = new Material(Shader.Find("Custom/HairShader"));
			EyebrowMaterial = new Material(Shader.Find("Custom/HairShader"));
			
			// Prepare the layer images.
			Layers = new Image[Enum.GetValues(typeof(LayerType)).Length];
			for (int i = 0; i < Enum.GetValues(typeof(LayerType)).Length; i++)
			{
				GameObject layerObject = UIFactory.CreateEmpty(
					((LayerType)i).ToString(),
					gameObject
				);
				Layers[i] = layerObject.AddComponent<Image>();
				UIFactory.SetCustomStretch(layerObject, 0f, 0f, 1f, 1f);
			}
			
			// Special prep for the unknown character layer
			GameObject unknownObject = UIFactory.CreateEmpty(
				"Unknown Character Layer",
				gameObject
			);
			UnknownLayer = unknownObject.AddComponent<Image>();
			UnknownLayer.sprite = Resources.Load<Sprite>("Portraits/Unknown");
			UIFactory.SetCustomStretch(unknownObject, 0f, 0f, 1f, 1f);
			
			// Add the tooltipController
			TooltipController = gameObject.AddComponent<TooltipController>();
			
			// Prep the event handler object
			GameObject eventObject = UIFactory.CreateEmpty(
				"Event Handler",
				gameObject
			);
			UIFactory.SetCustomStretch(eventObject, 0f, 0f, 1f, 1f);
			Image eventImage = eventObject.AddComponent<Image>();
			eventImage.color = new Color(0f, 0f, 0f, 0f);
			
			// Add the object event handlers
			eventObject.AddComponent<PointerEnterHandler>()
				.PointerEntered += OnPointerEnter;
			eventObject.AddComponent<PointerDownHandler>()
				.PointerDown += OnPointerDown;
			eventObject.AddComponent<PointerUpHandler>()
				.PointerUp += OnPointerUp;
			eventObject.AddComponent<PointerExitHandler>()
				.PointerExited += OnPointerExit;
			eventObject.AddComponent<PointerClickHandler>()
				.PointerClicked += OnPointerClick;
		}
		
		void OnDisable()
		{
			if(GameManager != null)
			{
				GameManager.HoveredEntityManager.ClearHoveredEntity(this);
			}
		}
		
		public override void OnPoolRelease()
		{
			if (GameManager != null)
			{
				GameManager.HoveredEntityManager.Unsubscribe(this);
			}
			
			base.OnPoolRelease();
		}
		
		public LayoutElement LayoutElement { get; private set; }

        private void OnPointerUp(object sender, PointerEventData eventData)
        {
        }
        
        private void OnPointerDown(object sender, PointerEventData eventData)
        {
        }
        
        public void InitializePortraitController(GameManager gameManager, 
                                                 bool isTooltipped=true, 
                                                 bool isClickable=true,
                                                 bool isHoverSensitive=true,
                                                 bool isHoverTargetWhenUntooltipped=false)
		{
			// Verify the gameManager
			if (gameManager == null)
			{
				// I don't see why this should be null, but if it somehow is,
				// flag that, too. Might want to replace this with just
				// clearing the portrait, though, because the portrait might
				// still work.
				LoggingHelper.ErrorPause(Log, NameAndType + " cannot be initialized with gameManager=null");
			}
			
			// Unsubscribe if we were subscribed before.
			if (GameManager != null)
			{
				GameManager.HoveredEntityManager.Unsubscribe(this);
			}
			
			// Save the GameManager
			InitializePooledGalaxyUpdateLinkedBehaviour(gameManager, false);
			
			// Initialize the tooltipController
			TooltipController.InitializeTooltipController(gameManager);
			
			// Save other settings
			IsTooltipped = isTooltipped;
			IsClickable = isClickable;
			IsHoverSensitive = isHoverSensitive;
			IsHoverTargetWhenUntooltipped = isHoverTargetWhenUntooltipped;
			
			// Subscribe to hover changes.
			GameManager.HoveredEntityManager.Subscribe(this);
		}
		
		public void InitializePortraitController()
		{
			IsTooltipped = false;
			IsClickable = false;
			IsHoverSensitive = false;
			IsHoverTargetWhenUntooltipped = false;
		}
        
        public void SetPortrait(IPortrait                     portrait,
                                WorldTime atTime=null)
        {
			// Set the portrait
			Portrait = portrait;
			AtTime = atTime;
			
            // Mirror the character image if even number character
            if (Portrait != null && Portrait.ID % 2 == 0)
            {
				transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else
            {
				transform.localScale = new Vector3(1f, 1f, 1f);
            }
            
            UpdateContents();
        }
    #endregion
    #region Fields, properties, simple methods
        private IPortrait Portrait;

        private AgeClass AgeClass;
        
        private bool IsTooltipped;
        
        private bool IsClickable;
        
        private bool IsHoverSensitive;
        
        private bool IsHoverTargetWhenUntooltipped;
        
        private TooltipController TooltipController;
        
        private WorldTime AtTime;
        
        public Material SkinMaterial;
        
        public Material HairMaterial;
        
        public Material EyebrowMaterial;
        
        private Image[] Layers;
		
		private Image UnknownLayer;
		
		private GameObject LayersContainer;
    #endregion
    #region Interface event implementations
        // Manual handling of IDisposable events.
        public event DisposableEventHandler<EntityClickedEventArgs>
        PortraitClicked;
        
        public override void UpdateContents()
        {
			// Ensure all layers are hidden
			foreach (Image layer in Layers)
			{
				if (layer != null)
				{
					layer.gameObject.SetActive(false);
				}
			}
			
            // Mirror the character image if even number character
            Image backgroundImage = GetLayer(LayerType.Background);
            if (Portrait != null && Portrait.ID % 2 == 0)
            {
				backgroundImage.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else
            {
				backgroundImage.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            
            // Update the background image color
			UpdateBackground();
			
			// Check for bad portrait
            if (Portrait == null)
            {
				UnknownLayer.gameObject.SetActive(false);
				return;
            }
			
            // Set the image and color of the rank band
            Image rankImage = GetLayer(LayerType.Rank);
            if (Portrait.IsVisible)
            {
				RankInHouse rank = Portrait.GetRankInHouseAtTime(AtTime);
				if (rank == RankInHouse.HeadOfHouse)
				{
					rankImage.sprite = MainManager.ResourceManager.GetImage("portrait_rank_head");
				}
				else if (rank == RankInHouse.Important)
				{
					rankImage.sprite = MainManager.ResourceManager.GetImage("portrait_rank_important");
				}
				else
				{
					rankImage.sprite = MainManager.ResourceManager.GetImage("portrait_rank_member");
				}
				
				HouseType houseRank = Portrait.GetRankOfHouseAtTime(AtTime);
				if (houseRank == HouseType.Archon)
				{
					rankImage.color = ColorManager.RankArchon;
				}
				else if (houseRank == HouseType.Leader)
				{
					rankImage.color = ColorManager.RankLeader;
				}
				else if (houseRank == HouseType.Ruler)
				{
					rankImage.color = ColorManager.RankRuler;
				}
				else
				{
					rankImage.color = ColorManager.RankNoble;
				}
			}
			else
			{
				rankImage.color = new Color(0f, 0f, 0f, 0f);
			}
			
			

            // Sort out age class
            int characterAge = (AtTime == null) ? (Portrait.AgeInYears) : (Portrait.GetAgeInYearsAtTime(AtTime));
            if (characterAge < 4)
            {
                AgeClass = AgeClass.Infant;
            }
            else if (characterAge < 16)
            {
                AgeClass = AgeClass.Child;
            }
            else if (characterAge < 35)
            {
                AgeClass = AgeClass.Young;
            }
            else if (characterAge < 55)
            {
                AgeClass = AgeClass.Middle;
            }
            else
            {
                AgeClass = AgeClass.Old;
            }
            
            // Prepare the skin material
            PrepareMaterials();
            
            // Add the appropriate layers
            if (Portrait.IsVisible)
            {
				switch (AgeClass)
				{
					case AgeClass.Infant:
						// Change appearance based on infant status
						AddAsset(AssetType.Accessory, 0);
						AddAsset(AssetType.Costume, Portrait.CostumeID);
						AddAsset(AssetType.Hair, Portrait.HairID);
						AddAsset(AssetType.Face, Portrait.FaceID);
						AddAsset(AssetType.Eyes, Portrait.EyesID);
						AddAsset(AssetType.Eyebrows, Portrait.EyebrowsID);
						break;
						
					case AgeClass.Child:
						AddAsset(AssetType.Costume, Portrait.CostumeID);
						AddAsset(AssetType.Hair, Portrait.HairID);
						AddAsset(AssetType.Face, Portrait.FaceID);
						AddAsset(AssetType.Eyes, Portrait.EyesID);
						AddAsset(AssetType.Eyebrows, Portrait.EyebrowsID);
						break;
						
					default:
						AddAsset(AssetType.Neck, 0);
						AddAsset(AssetType.Accessory, Portrait.AccessoryID);
						AddAsset(AssetType.Costume, Portrait.CostumeID);
						AddAsset(AssetType.Hair, Portrait.HairID);
						AddAsset(AssetType.Face, Portrait.FaceID);
						AddAsset(AssetType.Eyes, Portrait.EyesID);
						AddAsset(AssetType.Eyebrows, Portrait.EyebrowsID);
						AddAsset(AssetType.Nose, Portrait.NoseID);
						AddAsset(AssetType.Mouth, Portrait.MouthID);
						break;
				}
				
				UnknownLayer.gameObject.SetActive(false);
			}
			else
			{
				UnknownLayer.gameObject.SetActive(true);
			}
			
			UpdateBackground();
        }
        
        private void AddAsset(AssetType assetType, int assetID)
        {
			if(assetID >= 0)
			{
				SpecificPortraitAsset asset = MainManager.ResourceManager.PortraitAssetLibrary
					.GetAsset(
						Portrait.Sex,
						AgeClass,
						assetType,
						assetID
					);
				if (asset == null)
				{
					LoggingHelper.ErrorPause(Log, "There is no asset with ID " + assetID
						+ " for " + Portrait.Sex + "/" + AgeClass + "/" + assetType);
				}

				// Add each component from the asset
				foreach (PortraitAssetComponent component in asset.ComponentList)
				{
					// Add the component to a new layer
					Image layer = GetLayer(component.LayerType);
					layer.sprite = component.Sprite;
					
					// Set colors and material as appropriate
					switch (component.MaterialType)
					{
						case MaterialType.CostumeBase:
							layer.color = (AtTime == null) ? (
								Portrait.CostumeBaseColor.ToColor()
							) : (
								Portrait.GetCostumeBaseColorAtTime(AtTime).ToColor()
							);
							layer.material = IsDead() ? MainManager.ResourceManager.GetMaterial("StarDynasties_Grayscale") : null;
							break;
						case MaterialType.CostumeHighlight:
							layer.color = (AtTime == null) ? (
								Portrait.CostumeHighlightColor.ToColor()
							) : (
								Portrait.GetCostumeHighlightColor(AtTime).ToColor()
							);
							layer.material = IsDead() ? MainManager.ResourceManager.GetMaterial("StarDynasties_Grayscale") : null;
							break;
						case MaterialType.Eyebrows:
							layer.material = EyebrowMaterial;
							break;
						case MaterialType.Hair:
							layer.material = HairMaterial;
							break;
						case MaterialType.Invariant:
							layer.color = Color.white;
							layer.material = IsDead() ? MainManager.ResourceManager.GetMaterial("StarDynasties_Grayscale") : null;
							break;
						case MaterialType.Iris:
							layer.color = Portrait.IrisColor.ToColor();
							layer.material = IsDead() ? MainManager.ResourceManager.GetMaterial("StarDynasties_Grayscale") : null;
							break;
						case MaterialType.Skin:
							layer.material = SkinMaterial;
							break;
					}
	            }
            }
        }
        
        private Image GetLayer(LayerType layerType)
        {
			int layerNum = (int)layerType;

			Layers[layerNum].gameObject.SetActive(true);
			return Layers[layerNum];
        }
        
        private void PrepareMaterials()
        {
            // Set the skin material settings
            SkinMaterial.SetFloat(
				"_HueShift",
				Portrait.SkinColor_HueShift
			);
            SkinMaterial.SetFloat(
				"_Val",
				Portrait.SkinColor_ValueShift
			);
            SkinMaterial.SetFloat(
				"_Sat",
				1f + Portrait.SkinColor_DarkContrast * 1.5f
			);
            SkinMaterial.SetFloat(
				"_Darken",
				Portrait.SkinColor_DarkContrast
			);
            SkinMaterial.SetFloat(
				"_Grayscale",
				IsDead() ? 1.0f : 0f
			);
            
            // Set the hair and eyebrow material settings
			float hue;
			float sat;
			float val;
			Color actualHairColor = Portrait.HairColor.ToColor();
			
			// First, base things off of whatever we had
			Color.RGBToHSV(actualHairColor, out hue, out sat, out val);
			
			// Now make modifications based on age class
			if (AgeClass == AgeClass.Middle)
			{
				sat *= 0.8f;
				val = Mathf.Lerp(val, 1f, 0.10f);
			}
			else if (AgeClass == AgeClass.Old)
			{
				sat *= 0.1f;
				val = Mathf.Lerp(val, 1f, 0.8f);
			}
			
			// Now set the material
            HairMaterial.SetColor(
				"_Mul",
				Color.HSVToRGB(hue, sat, val)
			);
			HairMaterial.SetFloat(
				"_Grayscale",
				IsDead() ? 1.0f : 0f
			);
			
			// Add a brown tint if applicable
			if (AgeClass == AgeClass.Middle || AgeClass == AgeClass.Young)
			{
				HairMaterial.SetColor(
					"_Tint",
					new Color(0.275f, 0.075f, 0f)
				);
				HairMaterial.SetFloat(
					"_TintDarken",
					0.125f
				);
			}
			
			// Eyebrows auto-darkened
            EyebrowMaterial.SetColor(
				"_Mul",
				Color.HSVToRGB(
					hue,
					sat,
					Mathf.Lerp(val, 0, 0.25f)
				)
			);
			EyebrowMaterial.SetFloat(
				"_Grayscale",
				IsDead() ? 1.0f : 0f
			);
			
			// Add a brown tint if applicable
			if (AgeClass == AgeClass.Middle || AgeClass == AgeClass.Young)
			{
				EyebrowMaterial.SetColor(
					"_Tint",
					new Color(0.275f, 0.075f, 0f)
				);
				EyebrowMaterial.SetFloat(
					"_TintDarken",
					0.125f
				);
			}
        }
    #endregion
    #region Pointer event handling
        public void OnPointerClick(object         sender,
                                   PointerEventData eventData)
        {
			// Routine if we're supposed to be clickable
			if (
					IsClickable
					&& (Portrait as CharacterView) != null
			)
			{
				// Let the subscribing objects know
				bool shouldClick = true;
				if (PortraitClicked != null)
				{
					using (EntityClickedEventArgs clickEventArgs = EntityClickedEventArgs.Get(
						Portrait as CharacterView,
						eventData
					))
					{
						// Inform subscribing objects that an entity was clicked
						PortraitClicked(this, clickEventArgs);
						
						// Listeners get to say whether or not we actually do the
						// default handler.
						shouldClick = !clickEventArgs.CancelRequested;
					}
				}
				
				if (shouldClick)
				{
					// Do the default click handler (clear and select them)
					GameManager.EntityViewManager.HandleClick(
						Portrait as CharacterView,
						eventData
					);
				}
            }
        }
        
        public void OnPointerExit(object         sender,
                                  PointerEventData eventData)
        {
			// Hide the tooltip
			TooltipController.Hide();
			
			// Tell the manager we can't see anyone
			if (GameManager != null)
			{
				GameManager.HoveredEntityManager.ClearHoveredEntity(null);
			}
        }

        public void OnPointerEnter(object         sender,
                                   PointerEventData eventData)
        {
			// Show hover effect if applicable
			if (
					GameManager != null
					&& GameManager.CanReadState
					&& (Portrait as CharacterView) != null
					&& Portrait.IsVisible
			)
			{
				// Bind the tooltip to the current character/position
				if (IsTooltipped)
				{
					TooltipController.Show(
						() => {
							// Initialize and populate the tooltipController
							RevisedCharacterTooltipController tooltip =
								MainManager.GlobalObjectPool
								.Get<RevisedCharacterTooltipController>(null);
							tooltip.InitializeRevisedCharacterTooltip(GameManager);
							tooltip.Set(Portrait as CharacterView);
							return tooltip;
						},
						false
					);
				}
				
				if (IsTooltipped || IsHoverTargetWhenUntooltipped)
				{
					try {
						// Send this out to the manager, to handle
						GameManager.HoveredEntityManager.SetHoveredEntity(
							this,
							Portrait as CharacterView,
							HoveredEntityContext.Portrait
						);
					}catch(LockedSimulationDataException ex)
					{
						Log.Info("Path to root from this PortraitController: "
							+ gameObject.GetPathToRoot()
						);
						throw ex;
					}
				}
            }
        }
        
        void IHoveredEntityChangedHandler.HoveredEntityChanged(HoveredEntityChangedEventArgs obj)
        {
			if (
					IsHoverSensitive
					&& GameManager != null
					&& GameManager.Game.IsStatic
			)
			{
				// Update the background
				UpdateBackground();
			}
        }
        
        private void UpdateBackground()
        {
			Image background = GetLayer(LayerType.Background);
			if (Portrait == null || !Portrait.IsVisible)
			{
				background.sprite = MainManager.ResourceManager.GetImage("portrait_diagonal_background");
				background.color = new Color(1f, 1f, 1f, 0.5f);
			}
			else
			{
				// Get the color that we're going to use.
				RGBColor color = (AtTime == null)
					? (Portrait.CostumeHighlightColor)
					: (Portrait.GetCostumeHighlightColor(AtTime));
				
				// Set initial background.
				float hue;
				float sat;
				float val;
				Color.RGBToHSV(color.ToColor(), out hue, out sat, out val);
				Color renderedColor = Color.HSVToRGB(hue, sat * 0.25f, val * 0.5f);
				background.sprite = MainManager.ResourceManager.GetImage("portrait_diagonal_background");
				background.color = renderedColor;
				
				// If this portrait's character is the hovered portrait entity, highlight this portrait
				if (
						IsHoverSensitive
						&& GameManager != null
						&& GameManager.HoveredEntityManager.HoveredEntity != null
						&& GameManager.HoveredEntityManager.HoveredContext == HoveredEntityContext.Portrait
						&& ReferenceEquals(GameManager.HoveredEntityManager.HoveredEntity.GetCharacter(), Portrait as CharacterView)
				)
				{
					Image layer = GetLayer(LayerType.Background);
					layer.color *= 1.5f;
				}
			}
        }
        
        private bool IsDead()
        {
            return Portrait.WasDeadAtTime(AtTime);
        }
    #endregion
}
