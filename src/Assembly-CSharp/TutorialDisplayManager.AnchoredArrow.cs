/*
 * Two nested helpers draw a tutorial arrow as a two-point Vectrosity line on a canvas and make it
 * bob along its own direction. AnchoredArrow projects a world position through the main camera on
 * each update, so the arrow follows that spot on screen. FixedArrow uses screen points given once.
 * Callers must call Update each frame to animate and redraw, and Destroy to release the line.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

internal partial class TutorialDisplayManager : ExtendedBehaviour
{
    private class AnchoredArrow
    {
        /// <summary>
        /// World-space point, projected to screen on every UpdatePointList call.
        /// </summary>
        private Vector3 EndPointAnchor;

        /// <summary>
        /// Screen-space displacement from the projected end point to the arrow's tail.
        /// </summary>
        private Vector2 StartPointOffset;

        private VectorLine Arrow;

        private float CreateTime;

        private List<Vector2> PointList = new List<Vector2>();

        public AnchoredArrow(Canvas canvas, Vector3 endPointAnchor, Vector2 startPointOffset)
        {
            EndPointAnchor = endPointAnchor;
            StartPointOffset = startPointOffset;
            // The point list must already hold its two points before the VectorLine is created
            // from it.
            UpdatePointList();
            Arrow = new VectorLine("Arrow", PointList, TutorialDisplayManager.ArrowWidth * MainManager.UIScaleManager.ScaleMultiplier);
            Arrow.color = TutorialDisplayManager.HighlightsColor;
            Arrow.endCap = "Arrow";
            Arrow.SetCanvas(canvas);
            Arrow.Draw();
            CreateTime = Time.time;
        }

        public void Update()
        {
            UpdatePointList();
            Arrow.Draw();
        }

        public void Destroy()
        {
            VectorLine.Destroy(ref Arrow);
        }

        private void UpdatePointList()
        {
            // The cast drops the depth value returned by WorldToScreenPoint.
            Vector2 endPoint = (Vector2)MainManager.MainCamera.WorldToScreenPoint(EndPointAnchor);
            Vector2 startPoint = endPoint + StartPointOffset;
            Vector2 offset = (startPoint - endPoint).normalized * 10f;
            // Triangle wave over one second: 1.3s elapsed gives 0.3; 1.8s gives 0.8, folded to 0.5
            // - 0.3 = 0.2. With the offset length of 10, the arrow shifts up to 5 pixels toward
            // its tail.
            float phase = (Time.time - CreateTime) % 1f;
            if (phase > 0.5f)
            {
                phase = 0.5f - phase % 0.5f;
            }
            // The first call adds both points and later calls overwrite them, so the list always
            // holds exactly two.
            if (PointList.Count == 0)
            {
                PointList.Add(endPoint + offset * phase);
                PointList.Add(startPoint + offset * phase);
            }
            else
            {
                PointList[0] = endPoint + offset * phase;
                PointList[1] = startPoint + offset * phase;
            }
        }
    }

    /// <summary>
    /// Same bobbing arrow, but between screen points fixed at construction.
    /// </summary>
    private class FixedArrow
    {
        private Vector2 EndPoint;

        private Vector2 StartPoint;

        private VectorLine Arrow;

        private float CreateTime;

        private List<Vector2> PointList = new List<Vector2>();

        public FixedArrow(Canvas canvas, Vector2 endPoint, Vector2 startPoint)
        {
            EndPoint = endPoint;
            StartPoint = startPoint;
            UpdatePointList();
            Arrow = new VectorLine("Arrow", PointList, TutorialDisplayManager.ArrowWidth * MainManager.UIScaleManager.ScaleMultiplier);
            Arrow.color = TutorialDisplayManager.HighlightsColor;
            Arrow.endCap = "Arrow";
            Arrow.SetCanvas(canvas);
            Arrow.Draw();
            CreateTime = Time.time;
        }

        public void Update()
        {
            UpdatePointList();
            Arrow.Draw();
        }

        public void Destroy()
        {
            VectorLine.Destroy(ref Arrow);
        }

        private void UpdatePointList()
        {
            // If both points are equal, normalized yields zero and the arrow stays still.
            Vector2 offset = (StartPoint - EndPoint).normalized * 10f;
            float phase = (Time.time - CreateTime) % 1f;
            if (phase > 0.5f)
            {
                phase = 0.5f - phase % 0.5f;
            }
            if (PointList.Count == 0)
            {
                PointList.Add(EndPoint + offset * phase);
                PointList.Add(StartPoint + offset * phase);
            }
            else
            {
                PointList[0] = EndPoint + offset * phase;
                PointList[1] = StartPoint + offset * phase;
            }
        }
    }
}
