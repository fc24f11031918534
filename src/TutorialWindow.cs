/*
 * Shows one TutorialMessage in a top-level window on the tutorial canvas. Awake creates the body
 * text renderer. InitializeRevisedTutorialWindow maps the message's ButtonAction to the OK button,
 * renders the title and body, then sizes and places the window. After a drag the window is placed
 * again, adding the drag offset to the message's position under the same corner alignment.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

internal class TutorialWindow : TopLevelWindowController
{
	private const float MaxBodyWidth = 640f;
	private static readonly UnityEngine.Vector2 MinBodySize = new UnityEngine.Vector2(300f, 64f);
	private TextRenderer BodyTextRenderer;
	private TutorialMessage Message;

	protected override void Awake()
	{
		base.Awake();
		IsDarkBackground = true;
		HasHeaderCloseButton = false;

		BodyTextRenderer = TextRenderer.CreateWithinContainer(Content, null);
		UIFactory.SetCustomStretch(BodyTextRenderer.ContainerObject, 0f, 0f, 1f, 1f);
	}

	public void InitializeRevisedTutorialWindow(GameManager gameManager, TutorialMessage message)
	{
		InitializeTopLevelWindowController(gameManager, gameManager.TutorialCanvas, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, false);

		Message = message;

		// OK, and any value not matched above, ends in the final else with an "OK" button.
		if (Message.ButtonAction == TutorialMessage.ButtonActions.Next)
		{
			HasOKButton = true;
			OKButtonText = "NEXT";
		}
		else if (Message.ButtonAction == TutorialMessage.ButtonActions.None)
		{
			HasOKButton = false;
		}
		else if (Message.ButtonAction == TutorialMessage.ButtonActions.Close)
		{
			HasOKButton = true;
			OKButtonText = "CLOSE";
		}
		else
		{
			HasOKButton = true;
			OKButtonText = "OK";
		}

		using (LazyText text = LazyText.Get())
		{
			string titleString = message.AppendTitle(text).ToString();
			SetTitle(titleString);
			// The body is built in its own LazyText from Get, apart from the text used for the
			// title.
			BodyTextRenderer.InitializeTextRenderer(GameManager, TextType.Heading3, TextAlignmentOptions.Left, Message.AppendBody(LazyText.Get()), TextLinkMode.Active);
			// Resize measures the body text set just above, so it must follow
			// InitializeTextRenderer.
			Resize();
			RePosition();

			name = "Tutorial Window (" + titleString + ")";
		}
	}

	protected override void OnDragged(PointerEventData eventData)
	{
		base.OnDragged(eventData);
		this.RePosition();
	}

	private void Resize()
	{
		var width = MinBodySize.x;
		var preferredSize = new UnityEngine.Vector2(width, width*2);
		// The width grows in steps of 20 from 300 until the height is at most width/1.6; at 320
		// wide, for example, the height must be 200 or less. The first pass always runs, since the
		// starting height of 600 exceeds 187.5. The loop also stops once the height no longer
		// changes and the width has reached 640.
		while (preferredSize.y > (width/1.6f)) // Aim for an approximately 1.6 aspect ratio
		{
			// Extend the width.
			width += 20;
			// Discover what the height would be at this width.
			var lastHeight = preferredSize.y;
			preferredSize = BodyTextRenderer.GetPreferredValues(width, 0);
			// If height is the same as before and we've reached the maximum width then stop extending the width as we're between zones.
			if (preferredSize.y == lastHeight && width >= MaxBodyWidth)
				break;
		}
		// The final size adds 16 to each dimension, and the height is never below 64 before that.
		preferredSize = new UnityEngine.Vector2(width + 16, Mathf.Max(preferredSize.y, MinBodySize.y) + 16);

		SetSize(preferredSize);
	}

	private void RePosition()
	{
		// Each of the five alignments adds the drag offset to the message's position and places
		// the window from the matching corner, or from its midpoint for Centre.
		switch (Message.Alignment)
		{
			case TutorialMessage.CornerAlignment.Centre:
			{
				this.SetAtMidpointClamped(Message.Position.x + this.DragOffset.x, Message.Position.y + this.DragOffset.y);
				break;
			}
			case TutorialMessage.CornerAlignment.TopLeft:
			{
				this.SetPositionFromTopLeftClamped(Message.Position.x + this.DragOffset.x, Message.Position.y + this.DragOffset.y);
				break;
			}
			case TutorialMessage.CornerAlignment.TopRight:
			{
				this.SetPositionFromTopRightClamped(Message.Position.x + this.DragOffset.x, Message.Position.y + this.DragOffset.y);
				break;
			}
			case TutorialMessage.CornerAlignment.BottomLeft:
			{
				this.SetPositionFromBottomLeftClamped(Message.Position.x + this.DragOffset.x, Message.Position.y + this.DragOffset.y);
				break;
			}
			case TutorialMessage.CornerAlignment.BottomRight:
			{
				this.SetPositionFromBottomRightClamped(Message.Position.x + this.DragOffset.x, Message.Position.y + this.DragOffset.y);
				break;
			}
		}
	}
}
