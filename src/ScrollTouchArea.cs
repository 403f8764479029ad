/*
 * Turns drags on a flat rectangular collider into a one-axis scroll position with inertia and
 * elastic edges, and reports every change through a callback. Create builds the area as a sibling
 * of the scrolled object, SetSize sets how far it may scroll, and pointer events are fed into
 * OnPress, OnMove and OnRelease. While pressed, the position follows the pointer's travel since
 * the press and may overshoot each edge by BOUNDARY_MARGIN. On release it eases back to an edge,
 * coasts in a fling whose speed comes from recent position samples, or stops, and Update advances
 * that state each frame. A press that barely moves is treated as a tap and forwarded to a
 * GUIButton behind the area.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollTouchArea : MonoBehaviour
{
	public delegate void CallbackScrollPos(float fPos);

	/// <summary>
	/// PressedBegin is a press that has not yet moved PRESS_BEGIN_MIN_POS; only Pressed counts as a
	/// drag, and Update has no case for PressedBegin.
	/// </summary>
	protected enum State
	{
		Fixed,
		PressedBegin,
		Pressed,
		Motion,
		BoundaryMin,
		BoundaryMax,
	}

	/// <summary>
	/// One sample of the scroll position, with its time measured from the press.
	/// </summary>
	protected class TimePosRecord
	{
		public float time;
		public float pos;

		public TimePosRecord(float time, float pos)
		{
			this.time = time;
			this.pos = pos;
		}
	}
	
	protected const float DEFAULT_OFFSET_Z = -0.5f;
	protected const string NAME_SUFFIX = "_scrolltouch";

	protected const float PRESS_BEGIN_MIN_POS = 2f; // プレスとして顕著なポジションの触り始めの移動量の最小
	protected const float BOUNDARY_MARGIN = 30f; // 境界マージン
	protected const float BOUNDARY_DURATION = 0.4f;

	protected const float SPEED_CALC_MIN_TIME = 0.1f; // 速度算出に使用する時間の最小量
	protected const float SPEED_CALC_MAX_TIME = 0.2f;
	protected const float SPEED_THRESHOLD = 10f; // この速度以下の場合は速度なしとみなす
	protected const float SPEED_MAX = 1000f; // 速度の最大レート

	protected const float SPEED_RATIO = 0.4f; // 最終的に掛ける係数
	protected const float MOTION_DURATION = 2f; // モーションの時間

	protected const int TIMEPOS_HISTORY_SIZE = 20; // 有効なタイムポジションの個数
	protected const float TIMEPOS_HISTORY_PERIOD = 1f / 15f; // レートが早すぎると順序が逆転する事が確認されたので......
	protected const float RAYCAST_BEHIND_COLLIDER = 0.01f; // レイキャスト開始地点からコリジョン中心までのZ値


	protected readonly Vector3 RAYCAST_DIRECTION = Vector3.forward;
	protected CallbackScrollPos m_callback; // スクロール座標を通知するコールバック

	protected State m_nState;

	protected float m_fScrollPosBegin; // スクロールすべき座標の最小値
	protected float m_fScrollPosEnd; // スクロールすべき座標の最大値
	/// <summary>
	/// During a drag this keeps the press-time position; moves only report through the callback,
	/// and release stores the final position.
	/// </summary>
	protected float m_fScrollPos; // 現在のスクロールすべき座標

	/// <summary>
	/// Samples since the press, oldest first and at most TIMEPOS_HISTORY_SIZE, read by CalcSpeed on
	/// release.
	/// </summary>
	protected List<TimePosRecord> m_tposPresses = new List<TimePosRecord>(TIMEPOS_HISTORY_SIZE);
	protected float m_fPressTime0; // 最初にプレスされた時刻
	protected float m_fPressRelPos0; // 最初にプレスされたローカルリロペーション

	protected float m_fMotionTime0; // モーション開始時の時刻
	protected float m_fMotionPos0, m_fMotionPos1; // モーション開始座標とこの調整終了座標

	protected float m_fBoundaryPos0; // 境界調整開始時の座標
	protected float m_fBoundaryTime0; // 境界調整開始時の時刻

	protected bool m_bVertical; // true なら垂直, false なら水平

	protected BoxCollider m_collider; // コリジョン
	protected float m_fSpeed; // 速度

	protected ScrollTouchArea()
	{
	}

	public static ScrollTouchArea Create(GameObject goScrollable, Rect rcArea, bool bVertical, CallbackScrollPos cbScrollPos, float fOffsetZ = DEFAULT_OFFSET_Z)
	{
		if   ( goScrollable == null )
		{
			Debug.LogError("Invalid scrollable GameObject");
			return null;
		}
		
		// The area becomes a sibling of the scrollable object, placed at the parent's origin on
		// the same layer.
		var go = new GameObject(goScrollable.name + NAME_SUFFIX);

		go.transform.parent = goScrollable.transform.parent;

		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.layer = goScrollable.layer;

		var this_ = go.AddComponent<ScrollTouchArea>();

		var collider = go.AddComponent<BoxCollider>();

		// The rectangle's centre is placed with its Y negated. Example: x 10, y 20, width 100,
		// height 40 give centre (60, -40, fOffsetZ).
		float rcX = rcArea.xMin + rcArea.width / 2f;
		float rcY = rcArea.yMin+ rcArea.height / 2f;

		collider.center = new Vector3(rcX, -rcY, fOffsetZ);
		// The two-argument Vector3 leaves the depth at 0, so the collider is a flat rectangle.
		collider.size = new Vector3(rcArea.width, rcArea.height);
		this_.m_collider = collider;

		this_.m_bVertical = bVertical;
		this_.m_callback    = cbScrollPos;

		Vector3 v;float p;


		// localPosition was just set to zero, so all three scroll positions start at 0.
		v = go.transform.localPosition;

		if( bVertical == true )
		{
			p = v.y;
		}
		else
		{
			p = v.x;
		}

		this_.m_fScrollPos = this_.m_fScrollPosBegin = this_.m_fScrollPosEnd = p;
		return this_;
	}

	public void SetPos(float fPos)
	{
		if (m_bVertical == false)
		{
			// Horizontal positions are negated, matching the horizontal range [-m_fScrollPosEnd,
			// m_fScrollPosBegin].
			fPos = -fPos;
		}
		m_fScrollPos = ClampScrollPos(m_fScrollPosBegin + fPos);
		// Going to Fixed lets Update ease the position back if it lands in the margin past an
		// edge.
		m_nState = State.Fixed;
		NotifyScrollPos(m_fScrollPos);
	}

	public void ResetMove()
	{
		m_nState = State.Fixed;
	}

	public void SetSize(float fSize)
	{
		if (fSize < 0)
		{
			fSize = 0;
		}


		float fColliderSize = 0;
		
		if( m_collider != null )
		{
			fColliderSize = (m_bVertical) ? m_collider.size.y : m_collider.size.x;
		}

		// The range is the content size minus the collider's extent on the scroll axis. Example:
		// size 500 with a collider 200 high puts the end 300 past the start; content smaller than
		// the area leaves end equal to start.
		m_fScrollPosEnd = m_fScrollPosBegin + fSize - fColliderSize;
		if (m_fScrollPosEnd < m_fScrollPosBegin)
		{
			m_fScrollPosEnd = m_fScrollPosBegin;
		}

		// Only a position beyond the margin is clamped and reported here; one inside the margin is
		// left for Fixed to ease back.
		if (ValidScrollPos(m_fScrollPos) == false)
		{
			m_fScrollPos = ClampScrollPos(m_fScrollPos);
			NotifyScrollPos(m_fScrollPos);
		}
	}

	public void OnPress(Vector3 vWorldPos)
	{
		m_fPressTime0 = Time.time;
		m_fPressRelPos0 = CalcRelScrollPos(vWorldPos);
		m_nState = State.PressedBegin;

		m_tposPresses.Clear();
		// The history starts with the pre-drag position at time 0.
		m_tposPresses.Add(new TimePosRecord(0, m_fScrollPos));
		Main.Instance.pickingContext.setCapture(); //开启范围外Up事件的捕捉
	}

	public void OnMove(Vector3 vWorldPos)
	{
		if ((m_nState != State.PressedBegin) && (m_nState != State.Pressed))
		{
			return;
		}

		// A sample is recorded only once TIMEPOS_HISTORY_PERIOD has passed since the last one.
		var bAddTimePos = (m_tposPresses.Count == 0) || (Time.time - m_fPressTime0 - m_tposPresses[m_tposPresses.Count - 1].time >= TIMEPOS_HISTORY_PERIOD);

		if ((bAddTimePos == true) && (m_tposPresses.Count >= TIMEPOS_HISTORY_SIZE))
		{
			// Dropping from the front keeps the list at TIMEPOS_HISTORY_SIZE once the new sample
			// is added: with 20 entries, one is removed.
			m_tposPresses.RemoveRange(0, m_tposPresses.Count - TIMEPOS_HISTORY_SIZE + 1);
		}

		var fPosNow = GetPressedScrollPos(vWorldPos);

		// 移動方向が変わったら記録を初期化する
		if (m_tposPresses.Count > 1)
		{
			// A step of zero counts as the negative direction, so pausing after a positive move
			// also resets the history.
			var bDirNow = (fPosNow - m_tposPresses[m_tposPresses.Count - 1].pos > 0);
			var bDirOld = (m_tposPresses[m_tposPresses.Count - 1].pos - m_tposPresses[m_tposPresses.Count - 2].pos > 0);
			if (bDirNow != bDirOld)
			{
				m_tposPresses.Clear();
				// After clearing, the current sample is added even if the period hasn't passed, so
				// speed is measured only over the newest stroke.
				bAddTimePos = true;
			}
		}

		if (bAddTimePos == true)
		{
			m_tposPresses.Add(new TimePosRecord(Time.time - m_fPressTime0, fPosNow));
		}

		// The pointer must move PRESS_BEGIN_MIN_POS from the press point before the press counts
		// as a drag; until then, a release is treated as a tap.
		if ((m_nState == State.PressedBegin) && (Mathf.Abs(CalcRelScrollPos(vWorldPos) - m_fPressRelPos0) >= PRESS_BEGIN_MIN_POS))
		{
			m_nState = State.Pressed;
		}

		NotifyScrollPos(fPosNow);
	}

	public void OnRelease(Vector3 vWorldPos)
	{
		// Capture is released before the state check, so it is let go even when no drag was
		// active.
		Main.Instance.pickingContext.releaseCapture();

		if ((m_nState != State.PressedBegin) && (m_nState != State.Pressed))
		{
			return;
		}

		if (m_nState == State.PressedBegin)
		{
			HitTestButtonRelease(vWorldPos);
		}

		m_fScrollPos = GetPressedScrollPos(vWorldPos);

		// A release past an edge starts the spring-back from there; inside the edges, the fling
		// speed decides between Motion and Fixed.
		if (OutsideMinScrollPosBoundary(m_fScrollPos))
		{
			m_nState = State.BoundaryMin;
			m_fBoundaryPos0 = m_fScrollPos;
			m_fBoundaryTime0 = Time.time;
		}
		else if (OutsideMaxScrollPosBoundary(m_fScrollPos))
		{
			m_nState = State.BoundaryMax;
			m_fBoundaryPos0 = m_fScrollPos;
			m_fBoundaryTime0 = Time.time;
		}
		else
		{
			float fSpeed = CalcSpeed(Time.time - m_fPressTime0, m_fScrollPos);
			if (Mathf.Approximately(fSpeed, 0))
			{
				m_nState = State.Fixed;
			}
			else
			{
				m_nState = State.Motion;
				m_fSpeed =fSpeed;
				m_fMotionPos0 = m_fScrollPos;
				// The fling target lies speed times MOTION_DURATION ahead. Example: speed 160 over
				// 2 s gives a target 320 units on.
				m_fMotionPos1 = m_fScrollPos + m_fSpeed * MOTION_DURATION;
				m_fMotionTime0 = Time.time;
			}
		}

		NotifyScrollPos(m_fScrollPos);
	}

	protected void Update()
	{
		switch (m_nState)
		{
			// PressedBegin has no case, so nothing happens per frame until a move or a release.
			case State.Fixed		: UpdateFixed();		break;
			case State.Pressed		: UpdatePressed();		break;
			case State.Motion		: UpdateMotion();		break;
			case State.BoundaryMin	: UpdateBoundaryMin();	break;
			case State.BoundaryMax	: UpdateBoundaryMax();	break;
		}
	}

	protected void UpdateFixed()
	{
		if (OutsideMinScrollPosBoundary(m_fScrollPos))
		{
			m_nState = State.BoundaryMin;
			m_fBoundaryPos0 = m_fScrollPos;
			m_fBoundaryTime0 = Time.time;
		}
		else if (OutsideMaxScrollPosBoundary(m_fScrollPos))
		{
			m_nState = State.BoundaryMax;
			m_fBoundaryPos0 = m_fScrollPos;
			m_fBoundaryTime0 = Time.time;
		}
	}

	protected void UpdatePressed()
	{
		// 何もしない
	}

	protected void UpdateMotion()
	{
		var fRunning = Time.time - m_fMotionTime0;

		var fPosRate = fRunning / MOTION_DURATION;
		var fRealPos = Motion.EaseOut(m_fMotionPos0, m_fMotionPos1, fPosRate);

		// A fling that leaves the margin range is clamped there and stopped; on the next frame,
		// Fixed starts the spring-back to the edge.
		if (ValidScrollPos(fRealPos))
		{
			m_fScrollPos = fRealPos;
			if (fRunning >= MOTION_DURATION)
			{
				m_nState = State.Fixed;
			}
		}
		else
		{
			m_fScrollPos = ClampScrollPos(fRealPos);
			m_nState = State.Fixed;
		}

		NotifyScrollPos(m_fScrollPos);
	}

	protected void UpdateBoundaryMin()
	{
		UpdateBoundary(GetMinScrollPosNoBoundary());
	}

	protected void UpdateBoundaryMax()
	{
		UpdateBoundary(GetMaxScrollPosNoBoundary());
	}

	protected void UpdateBoundary(float fPos1)
	{
		var fRunning = Time.time - m_fBoundaryTime0;
		// After BOUNDARY_DURATION, the position snaps to the edge and the spring-back ends.
		if (fRunning >= BOUNDARY_DURATION)
		{
			m_fScrollPos = ClampScrollPos(fPos1);
			m_nState = State.Fixed;
		}
		else
		{
			var fPosRate = fRunning / BOUNDARY_DURATION;
			m_fScrollPos = Motion.EaseOut(m_fBoundaryPos0, fPos1, fPosRate);
		}

		NotifyScrollPos(m_fScrollPos);
	}

	protected float CalcRelScrollPos(Vector3 vWorldPos)
	{
		var vLocalPos = transform.InverseTransformPoint(vWorldPos);
		// Positions are in this object's local space, along Y when vertical and along X otherwise.
		return m_bVertical ? vLocalPos.y : vLocalPos.x;
	}

	protected float ClampScrollPos(float fPos)
	{
		return Mathf.Clamp(fPos, GetMinScrollPos(), GetMaxScrollPos());
	}

	protected bool ValidScrollPos(float fPos)
	{
		return (fPos >= GetMinScrollPos()) && (fPos <= GetMaxScrollPos());
	}

	protected bool OutsideMinScrollPosBoundary(float fPos)
	{
		return fPos < GetMinScrollPosNoBoundary();
	}

	protected bool OutsideMaxScrollPosBoundary(float fPos)
	{
		return fPos > GetMaxScrollPosNoBoundary();
	}

	protected float GetMinScrollPos()
	{
		// The margin lets a drag or fling overshoot each edge by BOUNDARY_MARGIN units before
		// clamping.
		return GetMinScrollPosNoBoundary() - BOUNDARY_MARGIN;
	}

	protected float GetMaxScrollPos()
	{
		return GetMaxScrollPosNoBoundary() + BOUNDARY_MARGIN;
	}

	protected float GetMinScrollPosNoBoundary()
	{
		// Vertical ranges run [begin, end] and horizontal ones run [-end, begin], matching the
		// negation in SetPos.
		return m_bVertical ? m_fScrollPosBegin : -m_fScrollPosEnd;
	}

	protected float GetMaxScrollPosNoBoundary()
	{
		return m_bVertical ? m_fScrollPosEnd : m_fScrollPosBegin;
	}

	protected float GetPressedScrollPos(Vector3 vWorldPos)
	{
		var fRelPos = CalcRelScrollPos(vWorldPos);
		// The pointer's travel since the press is added to the press-time position and clamped to
		// the margin range. Example: position 50 with the pointer 20 past the press point gives
		// 70.
		return ClampScrollPos(m_fScrollPos + (fRelPos - m_fPressRelPos0));
	}
	
	protected void NotifyScrollPos(float fPos)
	{
		if (m_callback != null)
		{
			m_callback(fPos);
		}
	}


	protected float CalcSpeed(float fTimeNow, float fPosNow)
	{
		if (m_tposPresses.Count == 0)
		{
			return 0;
		}

		// fDeltaTimeMax よりも前の記録を基準とする
		TimePosRecord pr = FindDeltaTimeMax(m_tposPresses, fTimeNow, SPEED_CALC_MAX_TIME);

		// Example: a record 0.25 s old at position 0, with the current position at 100, gives 100
		// / 0.25 × 0.4 = 160.
		var fTime = fTimeNow - pr.time;
		var fDisp = fPosNow - pr.pos;

		// A stroke shorter than SPEED_CALC_MIN_TIME gives no fling, so a quick release doesn't
		// coast.
		if (fTime < SPEED_CALC_MIN_TIME)
		{
			return 0;
		}

		var fSpeed = (fDisp / fTime) * SPEED_RATIO;
		fSpeed = Mathf.Clamp(fSpeed, -SPEED_MAX, SPEED_MAX);
		return fSpeed;
	}

	protected TimePosRecord FindDeltaTimeMax(List<TimePosRecord> records, float fTimeNow, float fDeltaTimeMax)
	{
		// 最後からたどって fDeltaTime を越えた場合は...
		for (int i = records.Count - 1; i >= 0; i--)
		{
			var rec = records[i];
			// Walking back from the newest record, the first one at least fDeltaTimeMax old is
			// taken: the newest record that still spans that much time.
			if (fTimeNow - rec.time >= fDeltaTimeMax)
			{
				return rec;
			}
		}

		// ...最初のレコードを使用する
		return records[0];
	}

	protected void HitTestButtonRelease(Vector3 vWorldPos)
	{
		if (m_collider == null)
		{
			return;
		}
		
		// 対象のコリジョンから RAYCAST_BEHIND_COLLIDER 離れてるGameObject
		var vStartPos = m_collider.transform.TransformPoint(m_collider.center);
		// The ray starts RAYCAST_BEHIND_COLLIDER beyond the flat area collider's centre in world
		// Z, so it begins past the area and looks for what lies further along +Z.
		var vOriginWorld = new Vector3(vWorldPos.x, vWorldPos.y, vStartPos.z + RAYCAST_BEHIND_COLLIDER);

		RaycastHit rchit;
		if (Physics.Raycast(vOriginWorld, RAYCAST_DIRECTION, out rchit, 110000f, 264192))
		{
			// The hit collider's transform must have a parent, where a GUIButton may sit; On,
			// MouseDown and MouseUp replay a full click on it.
			GUIButton btn = rchit.collider.gameObject.transform.parent.gameObject.GetComponent<GUIButton>();
			if (btn != null)
			{
				btn.On();
				btn.MouseDown();
				btn.MouseUp();
			}
		}

	}
}
