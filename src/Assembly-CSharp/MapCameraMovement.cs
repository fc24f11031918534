/*
 * Moves the map camera inside a fixed box, driven by arrow keys, right-button dragging, the mouse
 * wheel and move requests from other code. Each request goes through SetMoveRequest, which records
 * a source point, a target, a start time, a duration and whether to use MovementCurve. FixedUpdate
 * then interpolates between source and target each physics step until the time runs out. After
 * that it snaps the target to the camera's position, so the camera rests. Arrow keys bypass this
 * and move the camera directly. Mouse input is ignored until Initialize supplies a GameManager,
 * while the pointer is over a registered blocking canvas, or while the galaxy tutorial lock holds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class MapCameraMovement : ExtendedBehaviour
{
    /// <summary>
    /// Camera position limits: x and y stay in 0..2200 and z in -1500..-200, so the camera always
    /// sits on the negative-z side, where a larger z means closer to the plane z = 0.
    /// </summary>
    public static readonly Vector3 MinBounds = new Vector3(0, 0, -1500);
    public static readonly Vector3 MaxBounds = new Vector3(2200, 2200, -200);

    private GameManager GameManager;

    public Camera Camera { get; private set; }

    /// <summary>
    /// State of the current move, written by SetMoveRequest and by FixedUpdate; whenever the camera
    /// stands exactly at MoveTargetPoint no interpolation runs.
    /// </summary>
    private Vector3 MoveSourcePoint;
    private Vector3 MoveTargetPoint;
    private float MoveRequestedAtTime;
    private float MoveCommandDuration;
    private bool MoveCommandSmoothnessHint;

    public float ZoomAmountMultiplier;
    public float ZoomCommandDuration;
    public float PanCommandDuration;
    public AnimationCurve MovementCurve;

    public float DistanceRelativeToBounds { get; private set; }

    /// <summary>
    /// Canvases whose UI under the cursor suppresses map dragging and zooming; destroyed entries
    /// are pruned lazily in IsPointerOverAnyElement.
    /// </summary>
    private readonly List<Canvas> BlockingCanvasList = new List<Canvas>();

    private void Awake()
    {
        this.Camera = FindObjectOfType<Camera>();
    }

    public void Initialize(GameManager gameManager)
    {
        this.GameManager = gameManager;
    }

    private void Start()
    {
        // Source and target start at the current position, so FixedUpdate finds nothing to
        // interpolate until the first request.
        MoveRequestedAtTime = Time.time;
        MoveSourcePoint = Camera.transform.position;
        MoveTargetPoint = Camera.transform.position;

        if (MainManager.Mouse != null)
        {
            MainManager.Mouse.MouseMove += Mouse_MouseMove;
            MainManager.Mouse.MouseWheel += Mouse_MouseWheel;
        }
    }

    private void FixedUpdate()
    {
        // Arrow keys move the camera directly by 1 or 3 world units per fixed step and clamp it.
        // Writing the result into MoveTargetPoint cancels any running move, because position then
        // equals target and the interpolation branch is skipped.
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow))
        {
            var oldPosition = Camera.transform.position;
            var speed = (Settings.IsSlowMapMove) ? 1.0f : 3.0f;
            var newPosition = oldPosition;
            if (Input.GetKey(KeyCode.UpArrow))
            {
                newPosition = newPosition + new Vector3(0, speed, 0);
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                newPosition = newPosition + new Vector3(0, -1.0f * speed, 0);
            }
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                newPosition = newPosition + new Vector3(-1.0f * speed, 0, 0);
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                newPosition = newPosition + new Vector3(speed, 0, 0);
            }
            var limitedPosition = new Vector3();
            limitedPosition.x = Mathf.Clamp(newPosition.x, MinBounds.x, MaxBounds.x);
            limitedPosition.y = Mathf.Clamp(newPosition.y, MinBounds.y, MaxBounds.y);
            limitedPosition.z = Mathf.Clamp(newPosition.z, MinBounds.z, MaxBounds.z);

            Camera.transform.position = limitedPosition;
            MoveTargetPoint = limitedPosition;
        }
        else if (Camera.transform.position != MoveTargetPoint)
        {
            var oldPosition = Camera.transform.position;
            // Progress t = (Time.time - MoveRequestedAtTime) / MoveCommandDuration; smooth
            // requests pass t through MovementCurve, others use it directly, and Vector3.Lerp
            // clamps t to 0..1. A zero duration jumps straight to the target. Example: a linear
            // 0.5 s pan requested 0.25 s ago puts the camera halfway from source to target.
            var newPosition = (MoveCommandSmoothnessHint) ? 
                ((MoveCommandDuration == 0) ? MoveTargetPoint : Vector3.Lerp(MoveSourcePoint, MoveTargetPoint, MovementCurve.Evaluate((Time.time - MoveRequestedAtTime) / MoveCommandDuration))) 
                : ((MoveCommandDuration == 0) ? MoveTargetPoint : Vector3.Lerp(MoveSourcePoint, MoveTargetPoint, (Time.time - MoveRequestedAtTime) / MoveCommandDuration));
            // A move that would pass the near limit z = -200 is stopped where the straight path
            // from source to target crosses that plane; if the ray meets no plane ahead of the
            // source, the camera stays where it was.
            if (newPosition.z > MaxBounds.z)
            {
                Ray bounceRay = new Ray(MoveSourcePoint, MoveTargetPoint - MoveSourcePoint);
                // Normal +z with distance 200 describes the plane z = -200, that is z =
                // MaxBounds.z.
                Plane plane = new Plane(new Vector3(0, 0, 1), -1 * MaxBounds.z);
                float rayDistance;
                plane.Raycast(bounceRay, out rayDistance);
                if (rayDistance > 0)
                {
                    newPosition = Vector3.MoveTowards(MoveSourcePoint, MoveTargetPoint, rayDistance);
                }
                else
                {
                    newPosition = oldPosition;
                }
                MoveTargetPoint = newPosition;
                // Back-dating the start by more than the duration makes the end-of-move check
                // below true in this same step, so the stopped point becomes the final target.
                MoveRequestedAtTime = Time.time - MoveCommandDuration - 1;
            }
            else if (newPosition.z < MinBounds.z)
            {
                // Same handling for the far limit: normal -z with distance -1500 describes the
                // plane z = -1500.
                Ray bounceRay = new Ray(MoveSourcePoint, MoveTargetPoint - MoveSourcePoint);
                Plane plane = new Plane(new Vector3(0, 0, -1), MinBounds.z);
                float rayDistance;
                plane.Raycast(bounceRay, out rayDistance);
                
                if (rayDistance > 0)
                {
                    newPosition = Vector3.MoveTowards(MoveSourcePoint, MoveTargetPoint, rayDistance);
                }
                else
                {
                    newPosition = oldPosition;
                }
                MoveTargetPoint = newPosition;
                MoveRequestedAtTime = Time.time - MoveCommandDuration - 1;
            }
            // Clamping also keeps x and y inside the box when a pan target lies outside it.
            var limitedNewPosition = new Vector3();
            limitedNewPosition.x = Mathf.Clamp(newPosition.x, MinBounds.x, MaxBounds.x);
            limitedNewPosition.y = Mathf.Clamp(newPosition.y, MinBounds.y, MaxBounds.y);
            limitedNewPosition.z = Mathf.Clamp(newPosition.z, MinBounds.z, MaxBounds.z);
            Camera.transform.position = limitedNewPosition;

            // Once the duration has passed, the target becomes the clamped position; otherwise a
            // target outside the bounds, or a curve not ending at 1, would leave position and
            // target unequal and the move would never finish.
            if (Time.time > MoveRequestedAtTime + MoveCommandDuration)
            {
                MoveTargetPoint = limitedNewPosition;
            }
        }
    }

    private void OnDestroy()
    {
        // Removes the handlers added in Start so the mouse device keeps no reference to this
        // component.
        if (MainManager.Mouse != null)
        {
            MainManager.Mouse.MouseMove -= Mouse_MouseMove;
            MainManager.Mouse.MouseWheel -= Mouse_MouseWheel;
        }
    }

    private void Mouse_MouseMove(object sender, MouseDevice.MouseEventArgs e)
    {
        if (GameManager != null)
        {
            if (e.RightButton == MouseDevice.ButtonState.Pressed &&
                IsPointerOverAnyElement() == false &&
                this.GameManager.Game.TutorialStateManager.IsUnlocked(Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.ExploreGalaxy))
            {
                // Both cursor positions are projected at the camera's distance from z = 0. Moving
                // the target by previous minus current keeps the grabbed point under the cursor.
                // Adding to MoveTargetPoint rather than the camera position lets several drag
                // events accumulate during one unfinished pan.
                var previousPoint = e.Mouse.PositionLastFrame;
                previousPoint.z = -1 * Camera.transform.position.z;
                var previousVector = Camera.ScreenToWorldPoint(previousPoint);

                var point = e.Mouse.Position;
                point.z = -1 * Camera.transform.position.z;
                var vector = Camera.ScreenToWorldPoint(point);

                var deltaVector = previousVector - vector;
                SetMoveRequest(MoveTargetPoint + deltaVector, PanCommandDuration, false);
            }
        }
    }

    private void Mouse_MouseWheel(object sender, MouseDevice.MouseWheelEventArgs e)
    {
        if (GameManager != null)
        {
            if (IsPointerOverAnyElement() == false &&
                this.GameManager.Game.TutorialStateManager.IsUnlocked(Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.ExploreGalaxy))
            {
                var point = e.Mouse.Position;
                point.z = -1 * Camera.transform.position.z;
                var vector = Camera.ScreenToWorldPoint(point);

                // Moves the target along the line toward the world point under the cursor by the
                // fraction Delta * ZoomAmountMultiplier; the lerp is unclamped, so negative values
                // move away. Example: target (1000, 1000, -1000), cursor point (1200, 1000, 0) and
                // fraction 0.1 give (1020, 1000, -900).
                SetMoveRequest(Vector3.LerpUnclamped(MoveTargetPoint, vector, e.Delta * ZoomAmountMultiplier), ZoomCommandDuration, false);
            }
        }
    }

    private void ClearMoveRequest()
    {
        MoveSourcePoint = MoveTargetPoint = this.Camera.transform.position;
    }

    /// <summary>
    /// Public requests always use MovementCurve; mouse pans and zooms pass false and move linearly.
    /// </summary>
    public void SetMoveRequest(Vector3 targetPosition, float delayTimeInSeconds)
    {
        SetMoveRequest(targetPosition, delayTimeInSeconds, true);
    }

    private void SetMoveRequest(Vector3 targetPosition, float delayTimeInSeconds, bool smoothnessHint)
    {
        SetMoveRequest(targetPosition, Time.time, delayTimeInSeconds, smoothnessHint);
    }

    private void SetMoveRequest(Vector3 targetPosition, float startTime, float moveCommandDuration, bool smoothnessHint)
    {
        // The camera's current position, not the previous target, becomes the new source, so a
        // request issued mid-move starts from where the camera is.
        MoveSourcePoint = Camera.transform.position;
        MoveTargetPoint = targetPosition;
        MoveRequestedAtTime = startTime;
        MoveCommandDuration = moveCommandDuration;
        MoveCommandSmoothnessHint = smoothnessHint;
    }

    /// <param name="mapPos">Map position in map space</param>
    public void MoveParallelTo(Vector3 mapPos, float moveDuration)
    {
        // Uses the screen centre as the anchor, so both projected points in the helper coincide
        // and the target becomes mapPos.x, mapPos.y at the camera's current z.
        MoveParallelTo((Vector2)mapPos,
            new Vector2(MainManager.UIScaleManager.ScaledScreenWidth / 2.0f, MainManager.UIScaleManager.ScaledScreenHeight / 2.0f),
            moveDuration);
    }

    /// <param name="mapPos">Map position in map space</param>
    /// <param name="scaledScreenPos">Screen position in UI space</param>
    public void MoveParallelTo(Vector2 mapPos, Vector2 scaledScreenPos, float moveDuration)
    {
        // startScreenPos is the world point at the screen centre and originalMapPos the one under
        // scaledScreenPos, both at the camera's distance from z = 0. In x, the camera shifts so
        // the point under scaledScreenPos lands on mapPos. z is kept, and the public overload
        // makes the move smooth.
        var startScreenPos = Camera.ScreenToWorldPoint(new Vector3(MainManager.UIScaleManager.ScaledScreenWidth / 2.0f, MainManager.UIScaleManager.ScaledScreenHeight / 2.0f, -1 * Camera.transform.position.z));
        var originalMapPos = Camera.ScreenToWorldPoint(new Vector3(scaledScreenPos.x, scaledScreenPos.y, -1 * Camera.transform.position.z));
        SetMoveRequest(new Vector3(mapPos.x - originalMapPos.x + startScreenPos.x,
            mapPos.y + originalMapPos.y - startScreenPos.y, Camera.transform.position.z), moveDuration);
    }

    public void RegisterBlockingCanvas(Canvas canvas)
    {
        // Duplicate registrations are ignored, so one Unregister call fully removes a canvas.
        if (!BlockingCanvasList.Contains(canvas))
        {
            BlockingCanvasList.Add(canvas);
        }
    }

    public void UnregisterBlockingCanvas(Canvas canvas)
    {
        BlockingCanvasList.Remove(canvas);
    }

    private bool IsPointerOverAnyElement()
    {
        // Builds a pointer event at the current mouse position, without an EventSystem, for each
        // canvas's GraphicRaycaster.
        PointerEventData pointerData = new PointerEventData(null);
        pointerData.position = Input.mousePosition;
        List<RaycastResult> allResults = new List<RaycastResult>();
        // After RemoveAt, the i-- keeps the element that shifted into slot i from being skipped.
        // Inactive canvases and canvases without a GraphicRaycaster never block. The results list
        // is shared across canvases, which works because the method returns at the first hit.
        for (int i = 0; i < BlockingCanvasList.Count; ++i)
        {
            if (BlockingCanvasList[i] == null || BlockingCanvasList[i].gameObject == null)
            {
                BlockingCanvasList.RemoveAt(i);
                i--;
            }
            else
            {
                if (BlockingCanvasList[i].gameObject.activeInHierarchy)
                {
                    var graphicRaycaster = BlockingCanvasList[i].GetComponent<GraphicRaycaster>();
                    if (graphicRaycaster != null)
                    {
                        graphicRaycaster.Raycast(pointerData, allResults);
                        if (allResults.Count > 0)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
}
