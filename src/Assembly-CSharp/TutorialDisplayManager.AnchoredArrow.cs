using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

internal partial class TutorialDisplayManager : ExtendedBehaviour
{
    private class AnchoredArrow
    {
        private Vector3 EndPointAnchor;

        private Vector2 StartPointOffset;

        private VectorLine Arrow;

        private float CreateTime;

        private List<Vector2> PointList = new List<Vector2>();

        public AnchoredArrow(Canvas canvas, Vector3 endPointAnchor, Vector2 startPointOffset)
        {
            EndPointAnchor = endPointAnchor;
            StartPointOffset = startPointOffset;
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
            Vector2 val = (Vector2)MainManager.MainCamera.WorldToScreenPoint(EndPointAnchor);
            Vector2 val2 = val + StartPointOffset;
            Vector2 val3 = (val2 - val).normalized * 10f;
            float num = (Time.time - CreateTime) % 1f;
            if (num > 0.5f)
            {
                num = 0.5f - num % 0.5f;
            }
            if (PointList.Count == 0)
            {
                PointList.Add(val + val3 * num);
                PointList.Add(val2 + val3 * num);
            }
            else
            {
                PointList[0] = val + val3 * num;
                PointList[1] = val2 + val3 * num;
            }
        }
    }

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
            Vector2 val = (StartPoint - EndPoint).normalized * 10f;
            float num = (Time.time - CreateTime) % 1f;
            if (num > 0.5f)
            {
                num = 0.5f - num % 0.5f;
            }
            if (PointList.Count == 0)
            {
                PointList.Add(EndPoint + val * num);
                PointList.Add(StartPoint + val * num);
            }
            else
            {
                PointList[0] = EndPoint + val * num;
                PointList[1] = StartPoint + val * num;
            }
        }
    }
}
