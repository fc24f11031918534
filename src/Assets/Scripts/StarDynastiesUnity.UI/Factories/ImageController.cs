/*
 * Image control that adds a Unity UI Image in Awake. Initialization only sets up the base control.
 * SetImage looks up a sprite by ID through the resource manager and applies it together with the
 * image's colour, and SetColor changes only the tint.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.UI;

internal class ImageController : ControlController<IImageSubController>, IImageController
{
	#region Private Fields

	private Image Image;

	#endregion Private Fields

	#region Public Constructors

	public ImageController()
	{
	}

	#endregion Public Constructors

	#region Private Methods

	private void Awake()
	{
		name = "Image (Uninitialized)";
		Image = gameObject.AddComponent<Image>();
	}

	public void InitializeImageController(GameManager gameManager, IImageSubController subController, Rect targetRect)
	{
		InitializeControlController(gameManager, subController, targetRect);
		name = "Image (Initialized)";
	}

	public void SetImage(IImage image)
	{
		// Relies on Awake having added the Image component.
		Image.SetConcise(image.Color.ToColor(), MainManager.ResourceManager.GetImage(image.ID));
	}

	public void SetColor(RGBColor color)
	{
		Image.color = color.ToColor();
	}

	#endregion Private Methods
}
