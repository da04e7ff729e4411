/*
 * Moves and zooms an orthographic game camera through the transform in moverRef. A one-finger
 * touch drag pans the view, a two-finger pinch changes the orthographic size, and LeanTween
 * transitions center the view on a point, follow a target or frame an attack. Update gives way, in
 * this order, to pausing, attack framing, target following and disabled input before it reads
 * touches. After every size change the main camera's size is copied to the UI camera so the two
 * stay matched. SetUp must run before panning, because the pan bounds are zero until it does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraController : MonoBehaviour {
    public Transform moverRef;
    public Camera cameraRef;
    public Camera uiCameraRef;
    public CameraShake cameraShakeRef;
    public float moveSpeedRate;
    public float zoomInRate;
    public float zoomInDuration;
    /// <summary>
    /// Orthographic size per world unit of distance between attacker and target when an attack is
    /// framed; FocusToAttackScene uses it.
    /// </summary>
    public float cameraSizePerDistance;

    Transform thisTransform;
    Transform cameraTransform;

    /// <summary>
    /// Touch position and mover local position captured when a drag activates. Each drag frame
    /// offsets from these anchors rather than from the last frame, so the pan tracks the finger
    /// without building up error.
    /// </summary>
    Vector3 mouseDownPos;
    Vector3 cameraPrevPos;

    /// <summary>
    /// Scale screen-pixel deltas against a 1024 by 768 reference, set once in Awake; for example, a
    /// screen 2048 pixels wide gives an X ratio of 0.5.
    /// </summary>
    float resolutionSizeRatioX;
    float resolutionSizeRatioY;

    /// <summary>
    /// Pan bounds for the mover's local position. They stay zero until SetUp runs, so before then
    /// ClampMoverPosition pins the mover to the origin.
    /// </summary>
    float minPosX;
    float maxPosX;

    float minPosY;
    float maxPosY;

    float originalCameraSize;
    float zoomInCameraSize;

    bool isZoomingIn;

    Transform targetTransform;

    bool isFocusingAttackScene;
    bool isPlayingTransition;

    /// <summary>
    /// Drag threshold in pixels, also kept squared so it can be compared with sqrMagnitude without
    /// a square root.
    /// </summary>
    float pixelDragThreshold;
    float squaredPixelDragThreshold;

    bool isMouseDown = true;
    bool isDraggingActivated;

    /// <summary>
    /// How far the finger must travel, in centimeters, before a touch counts as a drag.
    /// </summary>
    float dragThresholdCM = 0.5f;

    public float orthoZoomSpeed = 0.3f;

    void Awake() {
        thisTransform = transform;
        cameraTransform = cameraRef.transform;

        resolutionSizeRatioX = 1024f / Screen.width;
        resolutionSizeRatioY = 768f / Screen.height;

        originalCameraSize = cameraRef.orthographicSize;
        // Target size for ZoomIn; for example, an original size of 5 with zoomInRate 1.5 gives
        // 3.5.
        zoomInCameraSize = originalCameraSize - zoomInRate;

        isZoomingIn = false;
        isFocusingAttackScene = false;
        isPlayingTransition = false;

        // Screen.dpi divided by 2.54 turns dots per inch into pixels per centimeter. At 254 dpi
        // that is 100, so the threshold is 50 pixels, or 2500 squared. If Screen.dpi reports 0,
        // the threshold is 0 and any movement starts a drag.
        pixelDragThreshold = dragThresholdCM * (Screen.dpi / 2.54f);
        squaredPixelDragThreshold = pixelDragThreshold * pixelDragThreshold;
        isDraggingActivated = false;
    }

    void Start() {
        // Matches the UI camera to the main camera's starting size.
        UpdateUiCameraSize();
    }

    #region Initialization
    public void SetUp(Vector2 mapArea)
    {
        // The mover may travel 35% of the map width and 50% of its height on either side of the
        // origin. A 20 by 10 map gives x in [-7, 7] and y in [-5, 5].
        minPosX = -0.35f * mapArea.x;
        maxPosX = 0.35f * mapArea.x;

        minPosY = -0.5f * mapArea.y;
        maxPosY = 0.5f * mapArea.y;
    }
    #endregion

    #region Update Methods
    void Update() {
        if (GameManager.Instance.GetIsGamePausing())
        {
            return;
        }

        // While an attack is framed, both touch input and target following are ignored.
        // StopFocusingAttackScene clears this flag two frames later.
        if (isFocusingAttackScene) {
            return;
        }

        // Following a target overrides manual panning. The view snaps to the target every frame,
        // except while the tweened transition started by FollowTarget is still running.
        if(targetTransform != null) {
            if (!isPlayingTransition) {
                LookAt(targetTransform.position, false, false);
            }

            return;
        }


        if (!InputManager.Instance.GetIsInputEnabled()) {
            return;
        }

        bool isMouseDownOccurred = false;
        bool isDragging = false;
        bool isMouseUpOccurred = false;

        Vector3 touchPos = Vector3.zero;

        // Only the first touch drives panning. A Stationary phase sets no flag, so the view holds
        // still.
        if (Input.touchCount > 0) {
            Touch touch = Input.GetTouch (0);

            if (touch.phase == TouchPhase.Began) {
                isMouseDownOccurred = true;
                touchPos = touch.position;
            } else if (touch.phase == TouchPhase.Moved) {
                isDragging = true;
                touchPos = touch.position;
            } else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                isMouseUpOccurred = true;
            }
        }

        if (isMouseDownOccurred) {
            mouseDownPos = touchPos;
            isMouseDown = true;
        }

        if (isMouseDown && isDragging) {
            if (!isDraggingActivated)
            {
                // Nothing pans until the finger moves past the threshold. When it crosses, both
                // anchors are reset to the current point so the view doesn't jump by the threshold
                // distance.
                float squaredMouseDragRange = (touchPos - mouseDownPos).sqrMagnitude;

                if (squaredMouseDragRange >= squaredPixelDragThreshold) {
                    mouseDownPos = touchPos;
                    cameraPrevPos = moverRef.localPosition;

                    isDraggingActivated = true;
                }
            }
            else
            {
                // Pan distance scales with the zoom level: at half the original orthographic size,
                // the same finger movement pans half as far. The delta is subtracted, so the view
                // moves opposite to the finger and the map appears to follow it.
                Vector3 mouseMoveDelta = (touchPos - mouseDownPos) * moveSpeedRate * (cameraRef.orthographicSize / originalCameraSize);
                float newCoodinateX = cameraPrevPos.x - mouseMoveDelta.x * resolutionSizeRatioX;
                float newCoodinateY = cameraPrevPos.y - mouseMoveDelta.y * resolutionSizeRatioY;

                Vector3 prevPos = moverRef.localPosition;

                moverRef.localPosition = new Vector3(newCoodinateX, newCoodinateY, 0);
                ClampMoverPosition();

                // Distance actually moved after clamping, so pushing against a bound adds nothing
                // to the tutorial's drag distance.
                float offsetValue = Vector3.Distance (prevPos, moverRef.localPosition);

                if (TutorialManager.Instance.GetTutorialProgressing()) {
                    TutorialManager.Instance.AccumulateDistant (Helper.TutDialogEventTypes.DRAG, offsetValue);
                }
            }
        }

        // Ending or cancelling the touch resets both flags, so the next touch must cross the
        // threshold again.
        if (isMouseUpOccurred) {         
            isMouseDown = false;
            isDraggingActivated = false;
        }

        // The first touch is still handled as a drag above, so a pinch can pan in the same frame.
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            //find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
            //find the magnitude of the vector (distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
            //find the difference between the tow previous magnitudes (pixel distance)
            float pixelDistance = prevTouchDeltaMag - touchDeltaMag;

            // The difference is positive when the fingers close, which grows the size and zooms
            // out, and negative when they spread. Changes under 1 pixel are ignored. For example,
            // spreading from 200 to 220 pixels gives -20; times 0.3 that is -6, so a size of 5
            // becomes -1 and is clamped to 2.
            if (Mathf.Abs(pixelDistance) >= 1) 
            {
                float pixelChange = pixelDistance * orthoZoomSpeed;

                //change the ortho size of the camera by pixel distance whilst limiting the change in zoom to a max and min
                cameraRef.orthographicSize = cameraRef.orthographicSize + pixelChange;
                cameraRef.orthographicSize = Mathf.Clamp(cameraRef.orthographicSize, 2, 6);

                UpdateUiCameraSize ();


                if (TutorialManager.Instance.GetTutorialProgressing()) {
                    TutorialManager.Instance.AccumulateDistant(Helper.TutDialogEventTypes.ZOOM, Mathf.Abs(pixelChange));
                }
            }
        }
    }
    #endregion

    #region Camera Focus Methods
    /// <summary>
    /// Centers the view on targetPosition's x and z at ground height. The root is placed 50 units
    /// back along the camera's forward from the map center, and the mover 50 units back from the
    /// target point. The camera's local offset is reset first. With isShowingTransition, the
    /// callback and the clearing of isPlayingTransition wait until a 0.2-second tween finishes.
    /// </summary>
    public void LookAt(Vector3 targetPosition, bool isClampingPosition, bool isShowingTransition, System.Action onTransitionCompleteCallback=null) {
        ResetCameraPosition ();	

        Vector3 diffPos = cameraTransform.forward * 50;

        thisTransform.position = GameManager.Instance.GetMapCenterPosition() - diffPos;

        Vector3 prevMoverPos = moverRef.position;

        Vector3 mapCenteredWorldPos = new Vector3(targetPosition.x, 0, targetPosition.z);
        moverRef.position = mapCenteredWorldPos - diffPos;

        if (isClampingPosition) {
            ClampMoverPosition();
        }

        if (isShowingTransition)
        {
            // The final position is computed, and clamped if asked, before the mover is put back,
            // so the tween starts from the old spot.
            Vector3 moverCurrentPos = moverRef.position;
            moverRef.position = prevMoverPos;

            LeanTween.move(moverRef.gameObject, moverCurrentPos, 0.2f).setOnComplete(() =>
            {
                moverRef.position = moverCurrentPos;
            }).setOnComplete(() =>
            {
                isPlayingTransition = false;

                if (onTransitionCompleteCallback != null)
                {
                    onTransitionCompleteCallback();
                }
            });
        }
        else 
		{
			// Without a transition the move is immediate, and the callback runs before LookAt
			// returns.
			isPlayingTransition = false;

			if (onTransitionCompleteCallback != null)
			{
				onTransitionCompleteCallback();
			}
        }
    }

    /// <summary>
    /// isPlayingTransition is set before the tweened LookAt so that Update doesn't snap to the
    /// target until the transition ends. After that, Update keeps the target centered every frame.
    /// </summary>
    public void FollowTarget(GameObject targetObject)
    {
		targetTransform = targetObject.transform;
		isPlayingTransition = true;

        LookAt(targetTransform.position, false, true);
    }

    /// <summary>
    /// Touch panning takes over again on the next Update.
    /// </summary>
    public void UnfollowLastTarget() {
        targetTransform = null;
        isPlayingTransition = false;
    }

    /// <summary>
    /// Clamps each axis to the SetUp bounds and forces local z to 0.
    /// </summary>
    void ClampMoverPosition() {
        float coordinateX = moverRef.localPosition.x;
        float coordinateY = moverRef.localPosition.y;

        if (coordinateX < minPosX) {
            coordinateX = minPosX;
        } else if (coordinateX > maxPosX) {
            coordinateX = maxPosX;
        }

        if (coordinateY < minPosY) {
            coordinateY = minPosY;
        } else if (coordinateY > maxPosY) {
            coordinateY = maxPosY;
        }

        moverRef.localPosition = new Vector3(coordinateX, coordinateY, 0);
    }
    #endregion

    #region Zoom Methods
    public void ZoomIn() {
        ZoomIn(false, Vector3.zero);
    }

    public void ZoomIn(Vector3 focusPosition)
    {
        ZoomIn(true, focusPosition);
    }

    /// <summary>
    /// isZoomingIn is set when the zoom starts, not when the tween ends, so GetIsZoomingIn reports
    /// true during the tween.
    /// </summary>
    void ZoomIn(bool needToFocus, Vector3 focusPosition) {       
        isZoomingIn = true;

        if (needToFocus)
        {
            LookAt(focusPosition, false, true);
        }

        LeanTween.value(gameObject, cameraRef.orthographicSize, zoomInCameraSize, zoomInDuration).setOnUpdate(UpdateCameraSize).setEase(LeanTweenType.easeOutQuad); 
    }

    public void ZoomOutToNormal() {
        isZoomingIn = false;

        LeanTween.value(gameObject, cameraRef.orthographicSize, originalCameraSize, zoomInDuration).setOnUpdate(UpdateCameraSize).setEase(LeanTweenType.easeInQuad); 
    }

    /// <summary>
    /// Stopping any pending RunStoppingFocusingAttackScene keeps an earlier stop request from
    /// clearing the flag during this new framing. The view centers on the midpoint of the two
    /// positions. The size is their distance times cameraSizePerDistance, but no smaller than
    /// zoomInRate: a distance of 4 at 0.8 per unit gives 3.2, which is raised to 3.5 if zoomInRate
    /// is 3.5.
    /// </summary>
    public void FocusToAttackScene(Vector3 attackerPos, Vector3 attackTargetPos) {
        StopCoroutine ("RunStoppingFocusingAttackScene");
        isFocusingAttackScene = true;

        isZoomingIn = true;
        LookAt((attackTargetPos + attackerPos) * 0.5f, false, true);

        float toSize = Vector3.Distance (attackTargetPos, attackerPos) * cameraSizePerDistance;

        if (toSize < zoomInRate) {
            toSize = zoomInRate;
        }

        LeanTween.value(gameObject, cameraRef.orthographicSize, toSize, zoomInDuration).setOnUpdate(UpdateCameraSize).setEase(LeanTweenType.easeInQuad); 
    }

    public void StopFocusingAttackScene() {
        StartCoroutine ("RunStoppingFocusingAttackScene");
    }

    /// <summary>
    /// Keeps Update blocked for two more frames. A FocusToAttackScene call inside that window stops
    /// this coroutine, so the flag stays set.
    /// </summary>
    IEnumerator RunStoppingFocusingAttackScene()
    {
        yield return null;
        yield return null;
        isFocusingAttackScene = false;
    }

    /// <summary>
    /// Tween callback that also pushes every interpolated size to the UI camera.
    /// </summary>
    void UpdateCameraSize(float cameraSize) {
        cameraRef.orthographicSize = cameraSize;
        UpdateUiCameraSize();
    }

    void UpdateUiCameraSize()
    {
        uiCameraRef.orthographicSize = cameraRef.orthographicSize;
    }

    public bool GetIsZoomingIn() {
        return isZoomingIn;
    }
    #endregion

    #region Shaker Setter
    /// <summary>
    /// Stopping first resets the camera offset, so a new shake starts from the base position.
    /// </summary>
    public void ShakeCamera() {
        StopShakingCamera();
        cameraShakeRef.Shake();
    }

    public void StopShakingCamera()
    {
        cameraShakeRef.StopShaking();
        ResetCameraPosition();
    }

    /// <summary>
    /// Fixed local offset of the camera, which LookAt and StopShakingCamera both restore.
    /// </summary>
    public void ResetCameraPosition()
    {
        cameraRef.transform.localPosition = new Vector3(0f, -4.2f, -6);
    }
    #endregion
}
