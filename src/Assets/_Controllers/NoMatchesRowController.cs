/*
 * A pooled placeholder row that shows a centred "no events match" message, sized to match an
 * update row plus its 2-unit margins on each side. Awake builds the layout once for the pooled
 * instance, and InitializeNoMatchesRowController only renames the object each time the row is
 * reused.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;

internal class NoMatchesRowController : PooledBehaviour {
    public static readonly Vector2 InnerSize = LargeUpdateRowController.Size;
    /// <summary>
    /// The total size is the inner size plus the margins, so it is InnerSize.x + 4 wide and
    /// InnerSize.y + 4 tall; the margin constants are compile-time values and are already set when
    /// this runs.
    /// </summary>
    public static readonly Vector2 Size = new Vector2(InnerSize.x + LeftMargin + RightMargin, InnerSize.y + TopMargin + BottomMargin);
    public const float LeftMargin = 2f;
    public const float RightMargin = 2f;
    public const float TopMargin = 2f;
    public const float BottomMargin = 2f;

    private TextRenderer MsgTxt;

    private void Awake() {
        name = "No Matches Row (Uninitialized)";
        if (gameObject.GetComponent<RectTransform>() == null) {
            gameObject.AddComponent<RectTransform>();
        }
        UIFactory.SetSize(gameObject, Size.x, Size.y);

        MsgTxt = TextRenderer.CreateWithinContainer(gameObject);
        // The text container is offset by the left and top margins and given exactly the inner
        // size, so the message sits inside the 2-unit border.
        UIFactory.SetPositionInFixedParent(MsgTxt.ContainerObject, new Rect(LeftMargin, TopMargin, InnerSize.x, InnerSize.y));
        MsgTxt.InitializeTextRenderer(null, TextType.Small, TextAlignmentOptions.Center, LazyText.Get("- No events match criteria - "), TextLinkMode.Inactive);
    }

    public void InitializeNoMatchesRowController() {
        name = "No Matches Row";
    }
}
