/*
 * Checks UIFactory's layout helpers on bare UI objects. Each test sizes a parent, places a child
 * with one helper, then compares the child's world corners with the parent's through CornerOffset
 * and checks the size of the child's rect. World y grows upwards, so a position measured from the
 * top downwards shows up as a negative offset. The last test checks that CreateWithComponent names
 * the new object after the component type, parents it and gives it a RectTransform.
 */
using UnityEngine;
using Xunit;

namespace StarDynasties.Tests.FrontEnd
{
    [Collection("Unity player")]
    public class UIFactoryTests
    {
        private static GameObject CreateParent(float width, float height)
        {
            GameObject parent = UIFactory.CreateEmpty("Parent");
            UIFactory.SetSize(parent, width, height);
            return parent;
        }

        /// <summary>
        /// These are indices into the array that GetWorldCorners fills clockwise from the
        /// bottom-left: 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right.
        /// </summary>
        private const int TopLeft = 1, BottomRight = 3;

        /// <summary>Where the child's corner lies relative to the same corner of the parent.</summary>
        private static Vector2 CornerOffset(GameObject child, GameObject parent, int corner)
        {
            Vector3[] childCorners = new Vector3[4], parentCorners = new Vector3[4];
            child.GetComponent<RectTransform>().GetWorldCorners(childCorners);
            parent.GetComponent<RectTransform>().GetWorldCorners(parentCorners);
            // Dropping z leaves the offset in screen axes. A child 10 right of and 20 below the
            // parent's top-left corner gives (10, -20).
            return (Vector2)(childCorners[corner] - parentCorners[corner]);
        }

        [Fact]
        public void PositionInFixedParentIsMeasuredFromTheTopLeftDownwards()
        {
            GameObject parent = CreateParent(400f, 300f);
            GameObject child = UIFactory.CreateEmpty("Child", parent);

            UIFactory.SetPositionInFixedParent(child, new Rect(10f, 20f, 100f, 50f));

            Assert.Same(parent.transform, child.transform.parent);
            Assert.Equal(new Vector2(10f, -20f), CornerOffset(child, parent, TopLeft));
            Assert.Equal(new Vector2(100f, 50f), child.GetComponent<RectTransform>().rect.size);
        }

        [Fact]
        public void CornerPositionsKeepTheSizeWhenGivenNone()
        {
            GameObject parent = CreateParent(400f, 300f);
            GameObject child = UIFactory.CreateEmpty("Child", parent);
            UIFactory.SetSize(child, 16f, 16f);

            // These are offsets of the child's bottom-right corner from the parent's, in world
            // axes: 2 to the left and 2 up. No size is passed, so the 16 by 16 set above must
            // remain.
            UIFactory.SetPositionFromBottomRight(child, -2f, 2f);

            Assert.Equal(new Vector2(-2f, 2f), CornerOffset(child, parent, BottomRight));
            Assert.Equal(new Vector2(16f, 16f), child.GetComponent<RectTransform>().rect.size);
        }

        [Fact]
        public void CustomStretchKeepsTheShareOfTheReferenceRectAsTheParentGrows()
        {
            GameObject parent = CreateParent(400f, 300f);
            GameObject child = UIFactory.CreateEmpty("Child", parent);

            // The child takes the same share of the parent as the second rect takes of the
            // reference rect: its left edge at 100/400 = 0.25 of the width, its width 200/400 =
            // 0.5 and its height 150/300 = 0.5. Once the parent grows to 800 by 600, that gives a
            // 400 by 300 child whose left edge is 200 in.
            UIFactory.SetCustomStretch(child, new Rect(0f, 0f, 400f, 300f), new Rect(100f, 0f, 200f, 150f));
            // Resizing the parent after the stretch is set shows that the child follows the
            // parent, rather than keeping the size computed when it was placed.
            UIFactory.SetSize(parent, 800f, 600f);

            Assert.Equal(new Vector2(400f, 300f), child.GetComponent<RectTransform>().rect.size);
            Assert.Equal(new Vector2(200f, 0f), CornerOffset(child, parent, TopLeft));
        }

        [Fact]
        public void CreateWithComponentNamesTheObjectAfterTheComponentUnderItsParent()
        {
            GameObject parent = CreateParent(400f, 300f);

            CanvasGroup group = UIFactory.CreateWithComponent<CanvasGroup>(parent);

            Assert.Equal("CanvasGroup", group.gameObject.name);
            Assert.Same(parent.transform, group.transform.parent);
            // The object gets a RectTransform even though only a CanvasGroup was asked for.
            Assert.NotNull(group.GetComponent<RectTransform>());
        }
    }
}
