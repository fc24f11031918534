using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

/// <summary>
/// Places an update on the map: the update box is anchored at the update's system, a card holder stands at each
/// system where the characters it concerns are (in the order they are first met), and the camera moves to show them all,
/// with the update box standing on its anchor.
/// </summary>
internal static class RevisedUpdateFragmentPositioner
{
    private const float ViewMargin = 100f;
    private const float MapFieldOfView = 60f;
    private static readonly Vector2 CardOnMapOffset = new Vector2(0f, 16f);

    public class Position
    {
        public Vector3 CameraPosition;
        public Vector3 UpdateBoxMapAnchor;
        public readonly List<Vector3> CardOnMapAnchorList = new List<Vector3>();
        public readonly List<Vector2> CardOnMapOffsetList = new List<Vector2>();
    }

    public static Position FindBestPosition(VisibleUpdate update, DecisionView decision, Camera camera, UpdateBoxController updateBox,
        float lockedDragOffset, bool anchorUpdateBox, bool showOnlySummary)
    {
        var position = new Position();
        var shownPoints = new List<Vector3>();
        if (update.Location != null)
        {
            position.UpdateBoxMapAnchor = update.Location.GetPosition();
            shownPoints.Add(position.UpdateBoxMapAnchor);
        }

        var locations = new List<StarSystemView>();
        foreach (CharacterView character in update.RelatedCharacterViewList)
        {
            if (locations.Contains(character.Location))
            {
                continue;
            }
            locations.Add(character.Location);
            Vector3 anchor = character.Location == null ? position.UpdateBoxMapAnchor : character.Location.GetPosition();
            position.CardOnMapAnchorList.Add(anchor);
            position.CardOnMapOffsetList.Add(CardOnMapOffset);
            shownPoints.Add(anchor);
        }

        Vector2 boxSize = anchorUpdateBox && update.Location != null ? updateBox.CalculateDimensions(update, decision, showOnlySummary) : Vector2.zero;
        position.CameraPosition = shownPoints.Count == 0 ? camera.transform.position : FramingPosition(shownPoints, boxSize);
        return position;
    }

    /// <summary>The framing of the points and of the update box (its size in UI units, standing on the first point, centred),
    /// whose size on the map depends on the distance the framing gives: found again at that distance until it settles.</summary>
    private static Vector3 FramingPosition(List<Vector3> points, Vector2 boxSize)
    {
        Vector3 cameraPosition = FramingPosition(points);
        for (int i = 0; i < 8 && boxSize != Vector2.zero; i++)
        {
            float unit = -cameraPosition.z * (float)Math.Tan(MapFieldOfView * Mathf.Deg2Rad / 2f) / (Screen.height / 2f) * MainManager.UIScaleManager.ScaleMultiplier;
            var framed = new List<Vector3>(points)
            {
                points[0] + new Vector3(-boxSize.x / 2f * unit, boxSize.y * unit, 0f),
                points[0] + new Vector3(boxSize.x / 2f * unit, boxSize.y * unit, 0f)
            };
            cameraPosition = FramingPosition(framed);
        }
        return cameraPosition;
    }

    /// <summary>The camera position above the middle of the points, far enough to show them all within the map's zoom range.</summary>
    private static Vector3 FramingPosition(List<Vector3> points)
    {
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (Vector3 point in points)
        {
            minX = Math.Min(minX, point.x);
            maxX = Math.Max(maxX, point.x);
            minY = Math.Min(minY, point.y);
            maxY = Math.Max(maxY, point.y);
        }
        float aspect = (float)Screen.width / Screen.height;
        float halfHeight = Math.Max((maxY - minY) / 2f, (maxX - minX) / 2f / aspect) + ViewMargin;
        float distance = halfHeight / (float)Math.Tan(MapFieldOfView * Mathf.Deg2Rad / 2f);
        distance = Mathf.Clamp(distance, -MapCameraMovement.MaxBounds.z, -MapCameraMovement.MinBounds.z);
        return new Vector3((minX + maxX) / 2f, (minY + maxY) / 2f, -distance);
    }
}
