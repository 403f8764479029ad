/*
 * Drives the main orthographic camera over a diamond-shaped isometric map, combining zoom,
 * movement and the limits that keep the view on the map. Zoom comes from the mouse wheel or a
 * two-finger pinch and either steps through Const.ZOOM_TAB or, in free mode, changes the size
 * continuously. Movement comes from keyboard axes, screen-edge scrolling, picking offsets, swipe
 * inertia and eased GoTo travel. Every zoom change recomputes the map corners, then the view
 * diamond and the camera-centre diamond, then an axis-aligned rectangle, in that order, because
 * each step reads the previous one's fields. After a move, UpdateTranslation clamps the camera
 * against the rectangle and the diamond.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Camera/CameraBehaviour")]
public class CameraBehaviour : MonoBehaviour
{
	private const bool ENABLE_EDGE_SCROLLING = false;

	private Vector3 cameraDestination = Vector3.zero;

	/// <summary>
	/// World offset for this frame, written by ComputeTranslation and read back by ApplyLimits to
	/// slide any leftover movement along a border.
	/// </summary>
	private Vector2 m_translation = Vector2.zero;

	/// <summary>
	/// Pending offset from PickingTranslate; ComputeTranslation applies it once, negated, then
	/// clears it.
	/// </summary>
	private Vector2 m_pickingTranslate = Vector2.zero;

	private Main m_mainClass;

	/// <summary>
	/// Index into Const.ZOOM_TAB used when the camera is not free; it is kept within the table's
	/// bounds.
	/// </summary>
	private int m_indexZoom;

	/// <summary>
	/// Pinch distance in pixels gathered over frames until it reaches 50, then passed to UpdateZoom
	/// and reset.
	/// </summary>
	private float _touchZoomDist;

	/// <summary>
	/// False until UpdateZoom has computed every limit; while false, Update retries UpdateZoom(0)
	/// each frame and both clamp methods do nothing.
	/// </summary>
	private bool m_limitInitialized;

	/// <summary>
	/// Corners of the map diamond in world space, built by ComputeMapLimits.
	/// </summary>
	private Vector3 m_limitMapUp;

	private Vector3 m_limitMapDown;

	private Vector3 m_limitMapRight;

	private Vector3 m_limitMapLeft;

	/// <summary>
	/// Rectangle that the visible area may cover, from ComputeSquareLimits; the y of the upper-left
	/// corner is the larger one.
	/// </summary>
	private Vector3 m_limitViewPosUpperLeft;

	private Vector3 m_limitViewPosBottomRight;

	/// <summary>
	/// The view rectangle shrunk by half the view size, so it bounds the camera centre rather than
	/// the screen edges.
	/// </summary>
	private Vector3 m_LimitTranslationUpperLeft;

	private Vector3 m_LimitTranslationBottomRight;

	/// <summary>
	/// View diamond: map corners pushed outward by the outside-ground margin, from ComputeLimits.
	/// </summary>
	private Vector3 m_limitViewUp;

	private Vector3 limitViewPosBottomRight;

	private Vector3 m_limitViewLeft;

	private Vector3 m_limitViewDown;

	private Vector3 m_limitViewRight;

	/// <summary>
	/// Diamond of allowed camera centres, the view diamond moved inward by half the view size.
	/// </summary>
	private Vector3 m_limitTranslationUp;

	private Vector3 m_limitTranslationLeft;

	private Vector3 m_limitTranslationDown;

	private Vector3 m_limitTranslationRight;

	/// <summary>
	/// Holds only the transform's z, so corner positions with z = 0 can be assigned to the
	/// transform without changing its depth.
	/// </summary>
	private Vector3 m_cameraOffsetZ;

	/// <summary>
	/// World units per second for keyboard and edge movement; set from the zoom level in
	/// UpdateZoom.
	/// </summary>
	private float m_cameraSpeedMax;

	private float m_viewWidth;

	private float m_viewHeight;

	private float m_smoothMarge;

	/// <summary>
	/// Smallest spread forced between the grid corners, and twice the snap distance used in
	/// UpdateZoom.
	/// </summary>
	private float m_cornerDistanceMin;

	/// <summary>
	/// While false, edge scrolling is suppressed; cleared when a held object is first picked up so
	/// the camera does not move off at once.
	/// </summary>
	private bool m_enableLimitTranslation;

	private bool m_previousHolding;

	private Vector3 m_onHoldingPosition;

	/// <summary>
	/// Camera position before the latest move; ApplyLimits measures from it how much movement the
	/// clamp removed.
	/// </summary>
	private Vector3 m_previousPosition = Vector3.zero;

	private Cursor m_cursor;

	/// <summary>
	/// Current swipe inertia in units per second, decayed each frame in ComputeTranslation; the
	/// initial value below sets the rate of decay.
	/// </summary>
	private Vector3 m_cameraSwipeSpeed;

	private Vector3 m_cameraSwipeInitSpeed;

	/// <summary>
	/// Starts true with a zero destination; it is cleared by any input movement, by a clamp in
	/// UpdateTranslation and by UpdateZoom in fixed mode.
	/// </summary>
	private bool m_GoTo = true;

	private Vector3 m_GoToDestination = Vector3.zero;

	public bool m_unlockCamera;

	/// <summary>
	/// Set by ComputeSquareLimits when the view is larger than the allowed rectangle; the camera is
	/// then pinned at the centre and input movement is ignored unless the camera is free.
	/// </summary>
	private bool m_lockTranslation;

	/// <summary>
	/// When true, ApplySquareLimits does nothing and UpdateZoom skips snapping the diamond corners
	/// to the rectangle.
	/// </summary>
	private bool m_disableSquareLimit;

	private bool m_lockZoom;

	/// <summary>
	/// The setter only changes the stored value; ComputeSquareLimits overwrites it on the next zoom
	/// update.
	/// </summary>
	public Vector3 LimitViewPosUpperLeft
	{
		get
		{
			return this.m_limitViewPosUpperLeft;
		}
		set
		{
			this.m_limitViewPosUpperLeft = value;
		}
	}

	public Vector3 LimitViewPosBottomRight
	{
		get
		{
			return this.m_limitViewPosBottomRight;
		}
		set
		{
			this.m_limitViewPosBottomRight = value;
		}
	}

	/// <summary>
	/// True in decor mode whatever the flag says. Setting it calls UpdateZoom(0) so that the zoom,
	/// the limits and the speed are recomputed for the new mode.
	/// </summary>
	public bool freeCamera
	{
		get
		{
			return this.m_unlockCamera || this.m_mainClass.IsDecorMode;
		}
		set
		{
			this.m_unlockCamera = value;
			this.UpdateZoom(0f);
		}
	}

	private void Awake()
	{
	}

	private void Start()
	{
		// Starts at zoom index 1; the limits are not computed here but by the first Update,
		// because m_limitInitialized is still false.
		Camera.main.clearFlags = CameraClearFlags.Color;
		this.m_indexZoom = 1;
		Camera.main.orthographicSize = Const.ZOOM_TAB[this.m_indexZoom];
		this.m_mainClass = Main.Instance;
		this.m_cameraSpeedMax = 400f;
		this.cameraDestination = Camera.main.transform.position;
		this.m_cursor = Cursor.Instance;
		Camera.main.backgroundColor = Color.black;
	}

	private void Update()
	{
		// While paused, all camera input stops except in decor mode.
		if (Main.Instance.isGamePaused && !this.m_mainClass.IsDecorMode)
		{
			return;
		}
		float scrollDelta = 0f;
		// The wheel is read only when the cursor is on screen, camera input is unlocked and no
		// popup is open. UpdateZoom uses only the sign, so the factor of 100 does not change the
		// zoom step.
		if (Main.Instance.cursor.isMouseOnScreen && !Main.Instance.isCameraInputLocked && !PopupManager.instance.IsPopupShown)
		{
			scrollDelta = Input.GetAxis("Mouse ScrollWheel");
		}
		if (scrollDelta != 0f || !this.m_limitInitialized)
		{
			// A cursor over the GUI ends the whole Update, so translation and pinch are skipped in
			// that frame too.
			if (Main.isMouseOverGUI())
			{
				return;
			}
			this.UpdateZoom(scrollDelta * 100f);
		}
		if (this.m_mainClass.InputAuthorized || this.m_mainClass.IsDecorMode)
		{
			if (Main.isMouseOverGUI())
			{
				return;
			}
			this.UpdateTranslation(false);
		}
		// Pinch only counts when both touches moved this frame. The finger gap is compared with
		// the gap one frame earlier, and spreading gives a positive value that UpdateZoom treats
		// like a wheel scroll up.
		if (Input.touchCount == 2 && Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(1).phase == TouchPhase.Moved)
		{
			Vector2 touchGap = Input.GetTouch(0).position - Input.GetTouch(1).position;
			Vector2 previousTouchGap = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
			float pinchDelta = touchGap.magnitude - previousTouchGap.magnitude;
			float touch0Speed = Input.GetTouch(0).deltaPosition.magnitude / Input.GetTouch(0).deltaTime;
			float touch1Speed = Input.GetTouch(1).deltaPosition.magnitude / Input.GetTouch(1).deltaTime;
			this._touchZoomDist += pinchDelta;
			// The 50-pixel threshold turns a pinch into discrete steps; for example, gains of 20
			// and 35 pixels fire once, at 55.
			if (Mathf.Abs(this._touchZoomDist) >= 50f)
			{
				this.UpdateZoom(this._touchZoomDist);
				this._touchZoomDist = 0f;
			}
		}
	}

	/// <summary>
	/// Zooms first so the limits exist, then clamps with forceLimit so the camera is clamped even
	/// in free or locked mode.
	/// </summary>
	public void InitCamera()
	{
		this.UpdateZoom(0f);
		this.UpdateTranslation(true);
	}

	public void SetZoomIndex(int _indexZoom)
	{
		// In fixed mode UpdateZoom(0) then sets the orthographic size from this index; in free
		// mode the index is only stored.
		this.m_indexZoom = Mathf.Clamp(_indexZoom, 0, Const.ZOOM_TAB.Length - 1);
		this.UpdateZoom(0f);
	}

	public void UpdateZoom(float changeValue = 0f)
	{
		if (this.m_lockZoom)
		{
			return;
		}
		// Cleared first so that, if the outside ground or the grid is missing, the limits stay
		// uninitialised and Update keeps retrying.
		this.m_limitInitialized = false;
		float orthoSize = Camera.main.orthographicSize;
		if (this.freeCamera)
		{
			// Free zoom uses a step that grows with the size: at 400 the step is 100 + 20 = 120,
			// so scrolling down gives 520 and scrolling up gives 280.
			float zoomStep = 100f + orthoSize / 20f;
			if (changeValue < 0f)
			{
				orthoSize += zoomStep;
			}
			else if (changeValue > 0f)
			{
				orthoSize -= zoomStep;
			}
		}
		else
		{
			// In fixed mode a negative change lowers the index and a positive one raises it, one
			// entry per call, whatever its size.
			if (changeValue < 0f)
			{
				this.m_indexZoom--;
				this.m_indexZoom = Mathf.Max(0, this.m_indexZoom);
			}
			else if (changeValue > 0f)
			{
				this.m_indexZoom++;
				this.m_indexZoom = Mathf.Min(Const.ZOOM_TAB.Length - 1, this.m_indexZoom);
			}
			this.m_indexZoom = Mathf.Clamp(this.m_indexZoom, 0, Const.ZOOM_TAB.Length - 1);
			orthoSize = Const.ZOOM_TAB[this.m_indexZoom];
		}
		// Neither mode can go below an orthographic size of 140.
		orthoSize = Mathf.Max(140f, orthoSize);
		Camera.main.orthographicSize = orthoSize;
		OutsideGround outsideGround = Main.Instance.GetOutsideGround();
		if (outsideGround != null && Main.Instance.grid != null)
		{
			this.m_cameraOffsetZ = base.transform.position;
			this.m_cameraOffsetZ.x = 0f;
			this.m_cameraOffsetZ.y = 0f;
			// The order matters: ComputeLimits reads the map corners and view size set by
			// ComputeMapLimits, and ComputeSquareLimits compares its rectangle against the diamond
			// from ComputeLimits.
			this.ComputeMapLimits();
			this.ComputeLimits();
			this.ComputeSquareLimits();
			if (!this.m_lockTranslation && !this.m_disableSquareLimit)
			{
				// Pulls a diamond corner that lies just inside the rectangle, closer than half
				// m_cornerDistanceMin, onto the rectangle's edge. The left and right corners are
				// also lowered so they are never above the rectangle's top.
				float snapDistance = this.m_cornerDistanceMin / 2f;
				float distanceToBox = this.m_LimitTranslationUpperLeft.x - this.m_limitTranslationLeft.x;
				if (distanceToBox > 0f && distanceToBox < snapDistance)
				{
					this.m_limitTranslationLeft.x = this.m_LimitTranslationUpperLeft.x;
				}
				distanceToBox = this.m_limitTranslationLeft.y - this.m_LimitTranslationBottomRight.y;
				if (distanceToBox > 0f && distanceToBox < snapDistance)
				{
					this.m_limitTranslationLeft.y = this.m_LimitTranslationBottomRight.y;
				}
				distanceToBox = this.m_limitTranslationLeft.y - this.m_LimitTranslationUpperLeft.y;
				if (distanceToBox > 0f)
				{
					this.m_limitTranslationLeft.y = this.m_LimitTranslationUpperLeft.y;
				}
				distanceToBox = this.m_limitTranslationRight.x - this.m_LimitTranslationBottomRight.x;
				if (distanceToBox > 0f && distanceToBox < snapDistance)
				{
					this.m_limitTranslationRight.x = this.m_LimitTranslationBottomRight.x;
				}
				distanceToBox = this.m_limitTranslationRight.y - this.m_LimitTranslationBottomRight.y;
				if (distanceToBox > 0f && distanceToBox < snapDistance)
				{
					this.m_limitTranslationRight.y = this.m_LimitTranslationBottomRight.y;
				}
				distanceToBox = this.m_limitTranslationRight.y - this.m_LimitTranslationUpperLeft.y;
				if (distanceToBox > 0f)
				{
					this.m_limitTranslationRight.y = this.m_LimitTranslationUpperLeft.y;
				}
			}
			if (this.freeCamera)
			{
				float halfDiamondWidth = Mathf.Abs(this.m_limitViewRight.x - this.m_limitViewDown.x);
				// Free speed grows as the view widens against the diamond: with a view as wide as
				// half the diamond it is 400 + 14600 = 15000.
				this.m_cameraSpeedMax = 400f + 14600f * this.m_viewWidth / halfDiamondWidth;
			}
			else
			{
				this.m_indexZoom = Mathf.Min(Const.ZOOM_TAB.Length - 1, this.m_indexZoom);
				// Fixed speed drops linearly from 1800 at index 0 to 400 at the last index; with
				// five entries, index 1 gives 400 + 1400 × 0.75 = 1450.
				float speedRatio = 1f - (float)this.m_indexZoom / (float)(Const.ZOOM_TAB.Length - 1);
				speedRatio = Mathf.Clamp01(speedRatio);
				this.m_cameraSpeedMax = 400f + 1400f * speedRatio;
			}
			this.m_limitInitialized = true;
		}
		if (!this.freeCamera && !this.m_lockTranslation)
		{
			// A zoom change cancels GoTo travel and resets the previous position, so ApplyLimits
			// finds no leftover from an earlier move and slides nothing.
			this.m_GoTo = false;
			this.m_previousPosition = base.transform.position;
			this.ApplyLimits();
			this.ApplySquareLimits();
		}
	}

	public void forceZoomLevel(float zoomLevel)
	{
		// Only sets the size: the limits and the index are left unchanged, and the next fixed-mode
		// UpdateZoom resets the size from the table.
		Camera.main.orthographicSize = zoomLevel;
	}

	public bool LockZoom
	{
		get
		{
			return this.m_lockZoom;
		}
		set
		{
			this.m_lockZoom = value;
		}
	}

	public float ZoomLevel
	{
		get
		{
			return Camera.main.orthographicSize;
		}
	}

	/// <summary>
	/// Works in ground coordinates. An overflow on one axis is moved onto the other, so the point
	/// slides along the map edge instead of being cut off. A final x clamp catches overflow added
	/// by the y step, and the point is converted back to world space only if something changed.
	/// </summary>
	private bool ClampWorldPosInsideMap(ref Vector3 posWorld, Vector2 posMin, Vector2 posMax)
	{
		Vector2 groundPositionFromWorldPosition = Utils.getGroundPositionFromWorldPosition(posWorld);
		bool clamped = false;
		if (groundPositionFromWorldPosition.x > posMax.x)
		{
			float overflow = groundPositionFromWorldPosition.x - posMax.x;
			groundPositionFromWorldPosition.x = posMax.x;
			groundPositionFromWorldPosition.y += overflow;
			clamped = true;
		}
		else if (groundPositionFromWorldPosition.x < posMin.x)
		{
			float overflow = posMin.x - groundPositionFromWorldPosition.x;
			groundPositionFromWorldPosition.x = posMin.x;
			groundPositionFromWorldPosition.y += overflow;
			clamped = true;
		}
		if (groundPositionFromWorldPosition.y > posMax.y)
		{
			float overflow = groundPositionFromWorldPosition.y - posMax.y;
			groundPositionFromWorldPosition.y = posMax.y;
			groundPositionFromWorldPosition.x += overflow;
			clamped = true;
		}
		else if (groundPositionFromWorldPosition.y < posMin.y)
		{
			float overflow = posMin.y - groundPositionFromWorldPosition.y;
			groundPositionFromWorldPosition.y = posMin.y;
			groundPositionFromWorldPosition.x += overflow;
			clamped = true;
		}
		if (groundPositionFromWorldPosition.x > posMax.x)
		{
			groundPositionFromWorldPosition.x = posMax.x;
			clamped = true;
		}
		else if (groundPositionFromWorldPosition.x < posMin.x)
		{
			groundPositionFromWorldPosition.x = posMin.x;
			clamped = true;
		}
		if (clamped)
		{
			posWorld = Utils.getWorldPositionFromQuarter(groundPositionFromWorldPosition);
		}
		return false;
	}

	private void ComputeMapLimits()
	{
		Vector3 viewBottomLeft = Camera.main.ScreenToWorldPoint(Vector3.zero);
		Vector3 position = new Vector3((float)Screen.width, (float)Screen.height, 0f);
		Vector3 viewTopRight = Camera.main.ScreenToWorldPoint(position);
		// The view size in world units comes from the screen's bottom-left and top-right corners,
		// so it follows the current orthographic size.
		this.m_viewWidth = Mathf.Abs(viewTopRight.x - viewBottomLeft.x);
		this.m_viewHeight = Mathf.Abs(viewBottomLeft.y - viewTopRight.y);
		float smoothRatio = 0.2f;
		float smallerViewSide = Mathf.Min(this.m_viewWidth, this.m_viewHeight);
		this.m_smoothMarge = smallerViewSide * smoothRatio;
		this.m_limitMapUp = default(Vector3);
		this.m_limitMapDown = default(Vector3);
		this.m_limitMapRight = default(Vector3);
		this.m_limitMapLeft = default(Vector3);
		float tileHeight = Mathf.Abs(38.9143f);
		float tileWidth = Mathf.Abs(-77.81181f);
		// Builds the full map diamond from tile multiples: up at 6 tile heights, down at −406,
		// right and left at ±206 tile widths, with left and right at half the down height plus one
		// tile. All four are then shifted by the world position of quarter (−1, −1).
		this.m_limitMapUp.y = tileHeight * 6f;
		this.m_limitMapDown.y = -tileHeight * 406f;
		this.m_limitMapRight.x = tileWidth * 206f;
		this.m_limitMapLeft.x = -this.m_limitMapRight.x;
		this.m_limitMapRight.y = this.m_limitMapDown.y / 2f + tileHeight;
		this.m_limitMapLeft.y = this.m_limitMapDown.y / 2f + tileHeight;
		Vector3 worldPositionFromQuarter = Utils.getWorldPositionFromQuarter(-1, -1);
		this.m_limitMapUp += worldPositionFromQuarter;
		this.m_limitMapDown += worldPositionFromQuarter;
		this.m_limitMapLeft += worldPositionFromQuarter;
		this.m_limitMapRight += worldPositionFromQuarter;
		this.m_cornerDistanceMin = 1422.2222f;
		if (!this.m_mainClass.IsDecorMode)
		{
			// Outside decor mode the diamond is narrowed to the grid's own corners, padded by 7
			// tiles and, in add-room mode, by a further margin.
			Vector3 gridUp = new Vector3(Main.Instance.grid.limitGridUp.x, Main.Instance.grid.limitGridUp.y, 0f);
			Vector3 gridLeft = new Vector3(Main.Instance.grid.limitGridLeft.x, Main.Instance.grid.limitGridLeft.y, 0f);
			Vector3 gridDown = new Vector3(Main.Instance.grid.limitGridDown.x, Main.Instance.grid.limitGridDown.y, 0f);
			Vector3 gridRight = new Vector3(Main.Instance.grid.limitGridRight.x, Main.Instance.grid.limitGridRight.y, 0f);
			gridUp.y += tileHeight * 7f;
			gridDown.y -= tileHeight * 7f;
			gridRight.x += tileWidth * 7f;
			gridLeft.x += -tileWidth * 7f;
			if (Main.Instance.isAddRoomMod)
			{
				float addRoomMargin = Mathf.Abs(-583.7145f);
				gridUp.y += addRoomMargin;
				gridDown.y -= addRoomMargin;
				gridLeft.x -= addRoomMargin;
				gridRight.x += addRoomMargin;
			}
			float halfCornerDistance = this.m_cornerDistanceMin / 2f;
			// Keeps a minimum spread around the up corner: left and right at least
			// m_cornerDistanceMin to each side, and left, right and down at least half of it
			// lower.
			gridLeft.x = Mathf.Min(gridLeft.x, gridUp.x - this.m_cornerDistanceMin);
			gridLeft.y = Mathf.Min(gridLeft.y, gridUp.y - halfCornerDistance);
			gridRight.x = Mathf.Max(gridRight.x, gridUp.x + this.m_cornerDistanceMin);
			gridRight.y = Mathf.Min(gridRight.y, gridUp.y - halfCornerDistance);
			gridDown.y = Mathf.Min(gridDown.y, gridUp.y - halfCornerDistance);
			// The clamp box is the ground span from the map's up to its down corner, shrunk by one
			// unit on each side.
			Vector2 posMin = Utils.getGroundPositionFromWorldPosition(this.m_limitMapUp);
			posMin.x += 1f;
			posMin.y += 1f;
			Vector2 posMax = Utils.getGroundPositionFromWorldPosition(this.m_limitMapDown);
			posMax.x -= 1f;
			posMax.y -= 1f;
			this.ClampWorldPosInsideMap(ref gridDown, posMin, posMax);
			this.ClampWorldPosInsideMap(ref gridUp, posMin, posMax);
			this.ClampWorldPosInsideMap(ref gridRight, posMin, posMax);
			this.ClampWorldPosInsideMap(ref gridLeft, posMin, posMax);
			// A grid corner replaces the map corner only when it lies further inside, so the grid
			// can narrow the limits but never widen them.
			if (gridDown.y > this.m_limitMapDown.y)
			{
				this.m_limitMapDown = gridDown;
			}
			if (gridUp.y < this.m_limitMapUp.y)
			{
			}
			if (gridRight.x < this.m_limitMapRight.x)
			{
				this.m_limitMapRight = gridRight;
			}
			if (gridLeft.x > this.m_limitMapLeft.x)
			{
				this.m_limitMapLeft = gridLeft;
			}
		}
	}

	private void ComputeSquareLimits()
	{
		float halfViewWidth = this.m_viewWidth * 0.5f;
		float halfViewHeight = this.m_viewHeight * 0.5f;
		float tileHeight = Mathf.Abs(38.9143f);
		float tileWidth = Mathf.Abs(-77.81181f);
		float paddingX = 4f * tileWidth;
		float paddingY = 4f * tileHeight;
		// Takes the bounding box of the map diamond, padded by 4 tiles, then shrinks it by half
		// the view on each side to get the range for the camera centre.
		this.m_limitViewPosUpperLeft = new Vector3(this.m_limitMapLeft.x - paddingX, this.m_limitMapUp.y + paddingY, 0f);
		this.m_limitViewPosBottomRight = new Vector3(this.m_limitMapRight.x + paddingX, this.m_limitMapDown.y - paddingY, 0f);
		this.m_LimitTranslationUpperLeft = new Vector3(this.m_limitViewPosUpperLeft.x + halfViewWidth, this.m_limitViewPosUpperLeft.y - halfViewHeight, 0f);
		this.m_LimitTranslationBottomRight = new Vector3(this.m_limitViewPosBottomRight.x - halfViewWidth, this.m_limitViewPosBottomRight.y + halfViewHeight, 0f);
		if (!this.freeCamera)
		{
			// If the view is larger than the box on either axis, both axes collapse to their
			// midpoints: with x bounds 100 and 60, both become 80. The camera is placed there and
			// translation is locked.
			if (this.m_LimitTranslationUpperLeft.x > this.m_LimitTranslationBottomRight.x || this.m_LimitTranslationUpperLeft.y < this.m_LimitTranslationBottomRight.y)
			{
				float halfExcessX = (this.m_LimitTranslationUpperLeft.x - this.m_LimitTranslationBottomRight.x) / 2f;
				this.m_LimitTranslationUpperLeft.x -= halfExcessX;
				this.m_LimitTranslationBottomRight.x = this.m_LimitTranslationUpperLeft.x;
				float halfExcessY = (this.m_LimitTranslationBottomRight.y - this.m_LimitTranslationUpperLeft.y) / 2f;
				this.m_LimitTranslationBottomRight.y -= halfExcessY;
				this.m_LimitTranslationUpperLeft.y += halfExcessY;
				this.m_lockTranslation = true;
				base.transform.position = this.m_LimitTranslationUpperLeft + this.m_cameraOffsetZ;
			}
			else
			{
				this.m_lockTranslation = false;
				if (this.m_LimitTranslationUpperLeft.x >= this.m_limitTranslationLeft.x && this.m_LimitTranslationBottomRight.y >= this.m_limitTranslationDown.x && this.m_LimitTranslationBottomRight.x <= this.m_limitTranslationRight.x)
				{
					// Disables the rectangle clamp when the rectangle lies wholly beyond one of
					// the diamond's extremes. When the outer test fails, the flag keeps its
					// earlier value.
					if (this.m_LimitTranslationUpperLeft.y < this.m_limitTranslationDown.y || this.m_LimitTranslationUpperLeft.x > this.m_limitTranslationRight.x || this.m_LimitTranslationBottomRight.y > this.m_limitTranslationUp.y || this.m_LimitTranslationBottomRight.x < this.m_limitTranslationLeft.x)
					{
						this.m_disableSquareLimit = true;
					}
					else
					{
						this.m_disableSquareLimit = false;
					}
				}
			}
		}
	}

	private void ComputeLimits()
	{
		float tileHeight = Mathf.Abs(38.9143f);
		float tileWidth = Mathf.Abs(-77.81181f);
		// The outside-ground margin, counted in tiles, pushes each map corner outward; down, left
		// and right also get one extra tile height.
		float marginX = OutsideGround.GetOutsideTilesMarge() * tileWidth;
		float marginY = OutsideGround.GetOutsideTilesMarge() * tileHeight;
		this.m_limitViewUp = new Vector3(this.m_limitMapUp.x, this.m_limitMapUp.y + marginY, 0f);
		this.m_limitViewDown = new Vector3(this.m_limitMapDown.x, this.m_limitMapDown.y - marginY + tileHeight, 0f);
		this.m_limitViewRight = new Vector3(this.m_limitMapRight.x + marginX, this.m_limitMapRight.y + tileHeight, 0f);
		this.m_limitViewLeft = new Vector3(this.m_limitMapLeft.x - marginX, this.m_limitMapLeft.y + tileHeight, 0f);
		Vector2 groundLeft = Utils.getGroundPositionFromWorldPosition(this.m_limitViewLeft);
		Vector2 groundRight = Utils.getGroundPositionFromWorldPosition(this.m_limitViewRight);
		Vector2 groundDown = Utils.getGroundPositionFromWorldPosition(this.m_limitViewDown);
		Vector2 groundUp = Utils.getGroundPositionFromWorldPosition(this.m_limitViewUp);
		// Makes the diamond a rectangle in ground space: up stays, right takes up's y, left takes
		// up's x, and down and the side corners share the larger x and y of down, right and left.
		// The up corner is not converted back, since it is unchanged.
		float maxX = groundDown.x;
		float maxY = groundDown.y;
		if (groundRight.x > maxX)
		{
			maxX = groundRight.x;
		}
		if (groundLeft.y > maxY)
		{
			maxY = groundLeft.y;
		}
		groundDown.x = maxX;
		groundDown.y = maxY;
		groundRight.x = maxX;
		groundLeft.y = maxY;
		groundRight.y = groundUp.y;
		groundLeft.x = groundUp.x;
		this.m_limitViewDown = Utils.getWorldPositionFromQuarter(groundDown);
		this.m_limitViewLeft = Utils.getWorldPositionFromQuarter(groundLeft);
		this.m_limitViewRight = Utils.getWorldPositionFromQuarter(groundRight);
		this.ComputeTranslationLimits();
		if (!this.freeCamera)
		{
			// In fixed mode an inverted diagonal collapses to its midpoint; for example, up at 100
			// and down at 140 both become 120.
			if (this.m_limitTranslationUp.y < this.m_limitTranslationDown.y)
			{
				float halfExcessY = (this.m_limitTranslationDown.y - this.m_limitTranslationUp.y) / 2f;
				this.m_limitTranslationUp.y += halfExcessY;
				this.m_limitTranslationDown.y = this.m_limitTranslationUp.y;
			}
			if (this.m_limitTranslationRight.x < this.m_limitTranslationLeft.x)
			{
				float halfExcessX = (this.m_limitTranslationLeft.x - this.m_limitTranslationRight.x) / 2f;
				this.m_limitTranslationLeft.x -= halfExcessX;
				this.m_limitTranslationRight.x = this.m_limitTranslationLeft.x;
			}
		}
	}

	private void ComputeTranslationLimits()
	{
		float halfViewWidth = this.m_viewWidth * 0.5f;
		float halfViewHeight = this.m_viewHeight * 0.5f;
		// Each view corner is moved inward by half the view in both axes, giving shifted copies of
		// the diamond edges; the crossing of two neighbouring edges is the furthest point the
		// camera centre can reach toward that corner.
		Vector3 upOffsetRight = new Vector3(this.m_limitViewUp.x + halfViewWidth, this.m_limitViewUp.y - halfViewHeight, 0f);
		Vector3 upOffsetLeft = new Vector3(this.m_limitViewUp.x - halfViewWidth, this.m_limitViewUp.y - halfViewHeight, 0f);
		Vector3 downOffsetRight = new Vector3(this.m_limitViewDown.x + halfViewWidth, this.m_limitViewDown.y + halfViewHeight, 0f);
		Vector3 downOffsetLeft = new Vector3(this.m_limitViewDown.x - halfViewWidth, this.m_limitViewDown.y + halfViewHeight, 0f);
		Vector3 rightOffsetDown = new Vector3(this.m_limitViewRight.x - halfViewWidth, this.m_limitViewRight.y - halfViewHeight, 0f);
		Vector3 rightOffsetUp = new Vector3(this.m_limitViewRight.x - halfViewWidth, this.m_limitViewRight.y + halfViewHeight, 0f);
		Vector3 leftOffsetDown = new Vector3(this.m_limitViewLeft.x + halfViewWidth, this.m_limitViewLeft.y - halfViewHeight, 0f);
		Vector3 leftOffsetUp = new Vector3(this.m_limitViewLeft.x + halfViewWidth, this.m_limitViewLeft.y + halfViewHeight, 0f);
		// When the shifted edges do not cross within the first segment, a simpler fallback is
		// used: the corner moved inward by half the view along its own axis.
		if (!this.GetIntersection(ref this.m_limitTranslationUp, leftOffsetDown, upOffsetRight, upOffsetLeft, rightOffsetDown))
		{
			this.m_limitTranslationUp = new Vector3(this.m_limitViewUp.x, this.m_limitViewUp.y - halfViewHeight, 0f);
		}
		if (!this.GetIntersection(ref this.m_limitTranslationDown, leftOffsetUp, downOffsetRight, downOffsetLeft, rightOffsetUp))
		{
			this.m_limitTranslationDown = new Vector3(this.m_limitViewDown.x, this.m_limitMapDown.y + halfViewHeight, 0f);
		}
		if (!this.GetIntersection(ref this.m_limitTranslationRight, upOffsetLeft, rightOffsetDown, rightOffsetUp, downOffsetLeft))
		{
			this.m_limitTranslationRight = new Vector3(this.m_limitViewRight.x - halfViewWidth, this.m_limitViewRight.y, 0f);
		}
		if (!this.GetIntersection(ref this.m_limitTranslationLeft, upOffsetRight, leftOffsetDown, leftOffsetUp, downOffsetRight))
		{
			this.m_limitTranslationLeft = new Vector3(this.m_limitViewLeft.x + halfViewWidth, this.m_limitViewLeft.y, 0f);
		}
	}

	/// <summary>
	/// Intersects the infinite line through the second pair with the segment through the first
	/// pair. Only the first segment's parameter is range-checked, and with all z = 0 the
	/// coplanarity test always passes.
	/// </summary>
	private bool GetIntersection(ref Vector3 intersection, Vector3 point_1_A, Vector3 point_1_B, Vector3 point_2_A, Vector3 point_2_B)
	{
		intersection = Vector3.zero;
		Vector3 direction1 = point_1_B - point_1_A;
		Vector3 direction2 = point_2_B - point_2_A;
		Vector3 startOffset = point_2_A - point_1_A;
		Vector3 normal = Vector3.Cross(direction1, direction2);
		Vector3 offsetCross = Vector3.Cross(startOffset, direction2);
		float coplanarity = Vector3.Dot(startOffset, normal);
		// The coplanarity test uses a 1e-5 tolerance; with parallel segments normal is zero and the
		// division yields NaN, which fails the range check, so false is returned.
		if (coplanarity < 1E-05f && coplanarity > -1E-05f)
		{
			// segmentParam is the parameter along the first segment, so 0..1 means the hit lies between
			// point_1_A and point_1_B.
			float segmentParam = Vector3.Dot(offsetCross, normal) / normal.sqrMagnitude;
			if (segmentParam >= 0f && segmentParam <= 1f)
			{
				intersection = point_1_A + direction1 * segmentParam;
				return true;
			}
		}
		return false;
	}

	private void UpdateTranslation(bool forceLimit = false)
	{
		// The previous position is recorded before the move so ApplyLimits can measure how much of
		// this frame's movement the clamp removed.
		this.ComputeTranslation();
		this.m_previousPosition = base.transform.position;
		if (this.m_translation.x != 0f || this.m_translation.y != 0f)
		{
			base.transform.position = new Vector3(this.m_translation.x + base.transform.position.x, this.m_translation.y + base.transform.position.y, base.transform.position.z);
		}
		// Clamps run in fixed, unlocked mode or when forced. The rectangle is applied again after
		// the diamond because a projection onto a diamond edge can leave the rectangle. Any clamp
		// cancels GoTo, so travel stops at the border instead of pushing on.
		if (!this.freeCamera && !this.m_lockTranslation || forceLimit)
		{
			if (this.ApplySquareLimits())
			{
				this.m_GoTo = false;
			}
			if (this.ApplyLimits())
			{
				this.m_GoTo = false;
			}
			if (this.ApplySquareLimits())
			{
				this.m_GoTo = false;
			}
		}
	}

	public void ReinitLimit()
	{
		// Makes the next Update call UpdateZoom(0), which recomputes every limit from the current
		// grid and view.
		this.m_limitInitialized = false;
	}

	/// <summary>
	/// Ease-out curve 1 − (1 − r)²: r = 0.5 gives 0.75 and r = 1 gives 1.
	/// </summary>
	private float GetSmoothFactor(float ratio)
	{
		float inverseRatio = 1f - ratio;
		inverseRatio *= inverseRatio;
		return 1f - inverseRatio;
	}

	/// <summary>
	/// Moves the camera back into the translation rectangle one axis at a time and returns true if
	/// it moved.
	/// </summary>
	private bool ApplySquareLimits()
	{
		bool result = false;
		if (this.m_limitInitialized && !this.m_disableSquareLimit)
		{
			float x = base.transform.position.x;
			float correctionX = 0f;
			if (x < this.m_LimitTranslationUpperLeft.x)
			{
				correctionX = this.m_LimitTranslationUpperLeft.x - x;
			}
			else if (x > this.m_LimitTranslationBottomRight.x)
			{
				correctionX = this.m_LimitTranslationBottomRight.x - x;
			}
			float y = base.transform.position.y;
			float correctionY = 0f;
			if (y > this.m_LimitTranslationUpperLeft.y)
			{
				correctionY = this.m_LimitTranslationUpperLeft.y - y;
			}
			else if (y < this.m_LimitTranslationBottomRight.y)
			{
				correctionY = this.m_LimitTranslationBottomRight.y - y;
			}
			if (correctionY != 0f || correctionX != 0f)
			{
				result = true;
				base.transform.position = new Vector3(correctionX + base.transform.position.x, correctionY + base.transform.position.y, base.transform.position.z);
			}
		}
		return result;
	}

	/// <summary>
	/// Projects a point onto the infinite line through two points using slope and intercept: for y
	/// = x, the point (2, 0) maps to (1, 1).
	/// </summary>
	private Vector3 Project(Vector3 line1, Vector3 line2, Vector3 toProject)
	{
		float slope = (line2.y - line1.y) / (line2.x - line1.x);
		float intercept = line1.y - slope * line1.x;
		float projectedX = (slope * toProject.y + toProject.x - slope * intercept) / (slope * slope + 1f);
		float projectedY = (slope * slope * toProject.y + slope * toProject.x + intercept) / (slope * slope + 1f);
		return new Vector3(projectedX, projectedY, 0f);
	}

	/// <summary>
	/// Keeps the camera centre inside the translation diamond. Corners are handled first; otherwise
	/// the signs of two cross products against the diagonals pick one of the four edges, and the
	/// camera is projected onto that edge if it lies outside it.
	/// </summary>
	private bool ApplyLimits()
	{
		bool result = false;
		if (this.m_limitInitialized)
		{
			if (this.ApplyCornerLimits())
			{
				return true;
			}
			Vector3 verticalDiagonal = this.m_limitTranslationUp - this.m_limitTranslationDown;
			verticalDiagonal.z = 0f;
			Vector3 horizontalDiagonal = this.m_limitTranslationRight - this.m_limitTranslationLeft;
			horizontalDiagonal.z = 0f;
			// A diagonal collapsed to a point leaves no area, so the camera is pinned to the up
			// corner.
			if (horizontalDiagonal.x == 0f && horizontalDiagonal.y == 0f)
			{
				base.transform.position = this.m_limitTranslationUp + this.m_cameraOffsetZ;
				return true;
			}
			if (verticalDiagonal.x == 0f && verticalDiagonal.y == 0f)
			{
				base.transform.position = this.m_limitTranslationUp + this.m_cameraOffsetZ;
				return true;
			}
			Vector3 fromDown = base.transform.position - this.m_limitTranslationDown;
			fromDown.z = 0f;
			Vector3 fromLeft = base.transform.position - this.m_limitTranslationLeft;
			fromLeft.z = 0f;
			Vector3 crossHorizontal = Vector3.Cross(horizontalDiagonal, fromLeft);
			Vector3 crossVertical = Vector3.Cross(verticalDiagonal, fromDown);
			float sideOfVertical = crossVertical.z;
			float sideOfHorizontal = crossHorizontal.z;
			// A position exactly on a diagonal belongs to no quadrant and is left unclamped.
			if (sideOfVertical == 0f || sideOfHorizontal == 0f)
			{
				return false;
			}
			Vector3 edgeStart;
			Vector3 edgeEnd;
			// A negative z means the point lies to the right of the up-pointing vertical diagonal,
			// or below the right-pointing horizontal one; right and below therefore select the
			// right-to-down edge.
			if (sideOfVertical < 0f)
			{
				if (sideOfHorizontal < 0f)
				{
					edgeStart = this.m_limitTranslationRight;
					edgeEnd = this.m_limitTranslationDown;
				}
				else
				{
					edgeStart = this.m_limitTranslationUp;
					edgeEnd = this.m_limitTranslationRight;
				}
			}
			else if (sideOfHorizontal < 0f)
			{
				edgeStart = this.m_limitTranslationDown;
				edgeEnd = this.m_limitTranslationLeft;
			}
			else
			{
				edgeStart = this.m_limitTranslationLeft;
				edgeEnd = this.m_limitTranslationUp;
			}
			Vector3 projected = this.Project(edgeStart, edgeEnd, base.transform.position);
			Vector3 toProjected = projected - base.transform.position;
			Vector3 edgeDirection = edgeEnd - edgeStart;
			Vector3 edgeCross = Vector3.Cross(edgeDirection, toProjected);
			// A negative z means the projection points inward from the camera across the edge, so
			// the camera is outside the diamond.
			if (edgeCross.z < 0f)
			{
				result = true;
				projected.z = base.transform.position.z;
				base.transform.position = projected;
				// Movement lost to the clamp is added back along the edge: with a translation of
				// 10 and only 4 covered before the snap, the camera slides 6 further along the
				// border. The x sign of the translation decides the slide first, then the y sign.
				float translationLength = Mathf.Sqrt(this.m_translation.x * this.m_translation.x + this.m_translation.y * this.m_translation.y);
				if (translationLength > 0f)
				{
					Vector3 moved = base.transform.position - this.m_previousPosition;
					float movedLength = Mathf.Sqrt(moved.x * moved.x + moved.y * moved.y);
					float leftover = translationLength - movedLength;
					if (leftover > 0f)
					{
						edgeDirection.Normalize();
						Vector3 slide = leftover * edgeDirection;
						if (this.m_translation.x > 0f)
						{
							slide.x = Mathf.Abs(slide.x);
							if (edgeDirection.x > 0f)
							{
								slide.y = -Mathf.Abs(slide.y);
							}
							else
							{
								slide.y = Mathf.Abs(slide.y);
							}
						}
						else if (this.m_translation.x < 0f)
						{
							slide.x = -Mathf.Abs(slide.x);
							if (edgeDirection.x > 0f)
							{
								slide.y = -Mathf.Abs(slide.y);
							}
							else
							{
								slide.y = Mathf.Abs(slide.y);
							}
						}
						else if (this.m_translation.y > 0f)
						{
							slide.y = Mathf.Abs(slide.y);
							if (edgeDirection.y > 0f)
							{
								slide.x = Mathf.Abs(slide.x);
							}
							else
							{
								slide.x = -Mathf.Abs(slide.x);
							}
						}
						else if (this.m_translation.y < 0f)
						{
							slide.y = -Mathf.Abs(slide.y);
							if (edgeDirection.y > 0f)
							{
								slide.x = Mathf.Abs(slide.x);
							}
							else
							{
								slide.x = -Mathf.Abs(slide.x);
							}
						}
						base.transform.position = new Vector3(slide.x + base.transform.position.x, slide.y + base.transform.position.y, base.transform.position.z);
					}
				}
				// The slide can carry the camera past an end of the edge, so the corners are
				// checked again.
				if (this.ApplyCornerLimits())
				{
					return true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Checks the up, down, left and right corners in turn and snaps the camera to the first one it
	/// reaches or passes. A position exactly on a corner also counts, so the method returns true
	/// there.
	/// </summary>
	private bool ApplyCornerLimits()
	{
		Vector3 position = base.transform.position;
		if (position.y > this.m_limitTranslationUp.y || (position.y == this.m_limitTranslationUp.y && position.x == this.m_limitTranslationUp.x))
		{
			base.transform.position = this.m_limitTranslationUp + this.m_cameraOffsetZ;
			return true;
		}
		if (position.y < this.m_limitTranslationDown.y || (position.y == this.m_limitTranslationDown.y && position.x == this.m_limitTranslationDown.x))
		{
			base.transform.position = this.m_limitTranslationDown + this.m_cameraOffsetZ;
			return true;
		}
		if (position.x < this.m_limitTranslationLeft.x || (position.y == this.m_limitTranslationLeft.y && position.x == this.m_limitTranslationLeft.x))
		{
			base.transform.position = this.m_limitTranslationLeft + this.m_cameraOffsetZ;
			return true;
		}
		if (position.x > this.m_limitTranslationRight.x || (position.y == this.m_limitTranslationRight.y && position.x == this.m_limitTranslationRight.x))
		{
			base.transform.position = this.m_limitTranslationRight + this.m_cameraOffsetZ;
			return true;
		}
		return false;
	}

	private void ComputeTranslation()
	{
		this.m_translation.x = 0f;
		this.m_translation.y = 0f;
		// A locked camera or an open popup gives no movement unless the camera is free.
		if (this.m_lockTranslation || PopupManager.instance.IsPopupShown)
		{
			if (!this.freeCamera)
			{
				return;
			}
		}
		Vector2 direction = Vector2.zero;
		// For example, a 0.02 s frame at a speed of 1450 gives 29 world units at full input.
		float moveStep = Time.deltaTime * this.m_cameraSpeedMax;
		if (!Main.Instance.isCameraInputLocked)
		{
			direction.x = Input.GetAxis("Horizontal");
			direction.y = Input.GetAxis("Vertical");
		}
		// A pending picking offset is applied only when there is no keyboard input, and it skips
		// the swipe and GoTo steps in this frame.
		if (direction.SqrMagnitude() == 0f && this.m_pickingTranslate.SqrMagnitude() > 0f)
		{
			this.m_translation = -this.m_pickingTranslate;
			this.m_pickingTranslate.x = 0f;
			this.m_pickingTranslate.y = 0f;
			return;
		}
		float num2 = Mathf.Min(Screen.width, Screen.height);
		// Edge scrolling runs only while the cursor is on screen and visible, camera input is
		// unlocked, and a character is selected or edition mode is on.
		if (this.m_cursor != null && this.m_cursor.isMouseOnScreen && this.m_cursor.IsCursorVisible() && !Main.Instance.isCameraInputLocked && ((Main.Instance.myPerfectMan != null && Main.Instance.myPerfectMan.isSelected) || Main.Instance.GetEditionMode()))
		{
			// These scale with the smaller screen side: at 1080 the tolerance is 180 px outside
			// the screen, the corner band is 216 px and the holding band is 135 px.
			float edgeTolerance = num2 / 6f;
			float cornerBand = num2 / 5f;
			float edgeBand = 1f;
			Vector3 screenPosition = this.m_cursor.GetDecaledScreenPosition();
			// The offset cursor position is used in the lower half of the screen and the true
			// position in the upper half.
			if ((double)screenPosition.y > (double)Screen.height / 2.0)
			{
				screenPosition = this.m_cursor.GetScreenPosition();
			}
			if (this.m_mainClass.pickingContext != null && (this.m_mainClass.pickingContext.IsHoldingObject() || DisasterManager.instance.isDisaster))
			{
				edgeBand = num2 / 8f;
				// When an object is first picked up, edge scrolling is disabled. It is enabled
				// again only after the cursor has moved more than √5 px and reached within about
				// two pixels of a screen border.
				if (!this.m_previousHolding)
				{
					this.m_onHoldingPosition = screenPosition;
					this.m_enableLimitTranslation = false;
				}
				else if (!this.m_enableLimitTranslation)
				{
					Vector3 holdOffset = screenPosition - this.m_onHoldingPosition;
					if (holdOffset.sqrMagnitude > 5f)
					{
						if (screenPosition.y < 1f || screenPosition.x < 1f || screenPosition.y > (float)(Screen.height - 2) || screenPosition.x > (float)(Screen.width - 2))
						{
							this.m_enableLimitTranslation = true;
						}
					}
				}
				this.m_previousHolding = true;
			}
			else
			{
				this.m_previousHolding = false;
				this.m_enableLimitTranslation = true;
			}
			if (direction.SqrMagnitude() == 0f && screenPosition.x >= -edgeTolerance && screenPosition.x < (float)Screen.width + edgeTolerance && screenPosition.y >= -edgeTolerance && screenPosition.y < (float)Screen.height + edgeTolerance)
			{
				direction.x = 0f;
				direction.y = 0f;
				if (screenPosition.x <= edgeBand)
				{
					direction.x = -1f;
				}
				else if (screenPosition.x >= (float)(Screen.width - 1) - edgeBand)
				{
					direction.x = 1f;
				}
				if (screenPosition.y <= edgeBand)
				{
					direction.y = -1f;
				}
				else if (screenPosition.y >= (float)(Screen.height - 1) - edgeBand)
				{
					direction.y = 1f;
				}
				// Near a corner the diagonal band is wider (cornerBand) than the edge band, and the
				// direction is normalised so diagonal speed matches straight speed.
				if (direction.x != 0f)
				{
					if (screenPosition.y <= cornerBand)
					{
						direction.y = -1f;
					}
					else if (screenPosition.y >= (float)(Screen.height - 1) - cornerBand)
					{
						direction.y = 1f;
					}
					direction.Normalize();
				}
				else if (direction.y != 0f)
				{
					if (screenPosition.x <= cornerBand)
					{
						direction.x = -1f;
					}
					else if (screenPosition.x >= (float)(Screen.width - 1) - cornerBand)
					{
						direction.x = 1f;
					}
					direction.Normalize();
				}
			}
			// No edge direction re-enables edge scrolling; while it is still disabled, any
			// direction found this frame is dropped.
			if (direction.SqrMagnitude() == 0f)
			{
				this.m_enableLimitTranslation = true;
			}
			else if (!this.m_enableLimitTranslation)
			{
				direction = Vector3.zero;
			}
		}
		this.m_translation = direction * moveStep;
		if (this.m_translation.sqrMagnitude != 0f)
		{
			// Direct input cancels swipe inertia; without input, the swipe speed moves the camera
			// and decays.
			if (this.m_cameraSwipeSpeed.sqrMagnitude > 0f)
			{
				this.ResetSpeed();
			}
		}
		else if (this.m_cameraSwipeSpeed.sqrMagnitude > 0f)
		{
			this.m_translation = this.m_cameraSwipeSpeed * Time.deltaTime;
			if (this.m_cameraSwipeSpeed.sqrMagnitude < 1f)
			{
				this.ResetSpeed();
			}
			else
			{
				// The deceleration depends on how much speed remains. With an initial 900, it is
				// 600 per second while above 0.7 of the initial squared speed, and at a ratio of
				// 0.5 it is 900 × 0.75 = 675. Inertia stops once the speed falls below 1 or a step
				// would reverse it.
				float num6 = this.m_cameraSwipeSpeed.sqrMagnitude / this.m_cameraSwipeInitSpeed.sqrMagnitude;
				if (num6 > 0.7f)
				{
					num6 = this.m_cameraSwipeInitSpeed.magnitude / 1.5f;
				}
				else
				{
					num6 = this.m_cameraSwipeInitSpeed.magnitude * (1f - num6 * num6);
				}
				Vector3 decelerationStep = -this.m_cameraSwipeSpeed.normalized * num6 * Time.deltaTime;
				if (this.m_cameraSwipeSpeed.sqrMagnitude <= decelerationStep.sqrMagnitude)
				{
					this.m_cameraSwipeSpeed = Vector3.zero;
				}
				else
				{
					this.m_cameraSwipeSpeed += decelerationStep;
				}
			}
		}
		// Travel is eased on screen: with a smaller side of 1080 the ease radius is 90 px, and 45
		// px from the target the step is scaled by 0.25 + 0.05 = 0.3. Travel ends when a step
		// would overshoot or the target is within 1 unit.
		if (this.m_GoTo && !Main.Instance.IsDecorMode)
		{
			if (this.m_translation.sqrMagnitude > 0f)
			{
				this.m_GoTo = false;
			}
			else
			{
				Vector3 toDestination = this.m_GoToDestination - base.transform.position;
				toDestination.z = 0f;
				float distanceToDestination = toDestination.magnitude;
				toDestination.Normalize();
				float easeRadius = num2 / 12f;
				Vector3 screenOffset = Camera.main.WorldToScreenPoint(this.m_GoToDestination) - Camera.main.WorldToScreenPoint(base.transform.position);
				screenOffset.z = 0f;
				float screenDistance = screenOffset.magnitude;
				float easeFactor = screenDistance / easeRadius;
				easeFactor *= easeFactor;
				if (easeFactor < 0.95f)
				{
					moveStep *= easeFactor + 0.05f;
				}
				if (moveStep > distanceToDestination)
				{
					moveStep = distanceToDestination;
					this.m_GoTo = false;
				}
				else if (distanceToDestination < 1f)
				{
					this.m_GoTo = false;
				}
				this.m_translation = toDestination * moveStep;
			}
		}
	}

	public void ResetSpeed()
	{
		this.m_cameraSwipeSpeed = Vector3.zero;
		this.m_cameraSwipeInitSpeed = Vector3.zero;
	}

	public void SetSwipeSpeed(Vector3 speed)
	{
		this.m_cameraSwipeSpeed = speed;
		// Caps the swipe at three times the current maximum speed, for example 1200 at 400, and
		// stores it as the initial speed used by the deceleration ratio.
		if (this.m_cameraSwipeSpeed.sqrMagnitude > this.m_cameraSpeedMax * this.m_cameraSpeedMax * 3f * 3f)
		{
			this.m_cameraSwipeSpeed.Normalize();
			this.m_cameraSwipeSpeed = this.m_cameraSwipeSpeed * this.m_cameraSpeedMax * 3f;
		}
		this.m_cameraSwipeInitSpeed = this.m_cameraSwipeSpeed;
	}

	public void PickingTranslate(float x, float y)
	{
		// Overwrites rather than adds, so only the last call before the next frame takes effect.
		this.m_pickingTranslate.x = x;
		this.m_pickingTranslate.y = y;
	}

	public void GoTo(Vector2 vPos)
	{
		this.GoTo(vPos.x, vPos.y);
	}

	public void GoTo(float x, float y)
	{
		// Only x and y are stored; travel happens in ComputeTranslation and is cancelled by input,
		// a clamp or a fixed-mode zoom update.
		this.m_GoTo = true;
		this.m_GoToDestination.x = x;
		this.m_GoToDestination.y = y;
	}

	public void GoToImmediately(Vector2 vPos)
	{
		this.GoToImmediately(vPos.x, vPos.y);
	}

	public void GoToImmediately(float x, float y)
	{
		Vector3 position = base.transform.position;
		position.x = x;
		position.y = y;
		base.transform.position = position;
		// The forced UpdateTranslation also applies this frame's input and any GoTo movement, and
		// then clamps even in free or locked mode.
		this.UpdateTranslation(true);
	}

	public void GoToQuarterImmediately(int qx, int qy)
	{
		Vector3 worldPositionFromQuarter = Utils.getWorldPositionFromQuarter(qx, qy);
		Vector3 position = base.transform.position;
		position.x = worldPositionFromQuarter.x;
		position.y = worldPositionFromQuarter.y;
		base.transform.position = position;
		this.UpdateTranslation(true);
	}

	public Vector3 GetOldPos()
	{
		// Returns the live transform position, not a stored earlier one.
		return base.transform.position;
	}

	public void GoToQuarter(int qx, int qy)
	{
		Vector3 worldPositionFromQuarter = Utils.getWorldPositionFromQuarter(qx, qy);
		this.m_GoTo = true;
		this.m_GoToDestination.x = worldPositionFromQuarter.x;
		this.m_GoToDestination.y = worldPositionFromQuarter.y;
	}

	public void SetCursor(Cursor cursor)
	{
		// Replaces the Cursor.Instance taken in Start; a null cursor turns off edge scrolling.
		this.m_cursor = cursor;
	}
}
