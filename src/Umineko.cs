/*
 * A seabird that stays still until the player or the dragon comes within startFlyDistance. It then
 * flies a curve onto an elliptical circuit around a center from its spawn area's
 * SpawnAreaUminekoParam, and circles there while banking. The state decides which per-frame
 * routine Update runs, while the coroutines set animations or wait. MoveToTurning and Escape both
 * follow curves stored in bezieParam and share the normalized timer, which is reset when the
 * approach ends. A cry plays at random intervals in every state.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

namespace BRIMELIN {

public class Umineko : FieldAnimalBase
{
	public struct BezieParam
	{
		public Vector3 start;
		public Vector3 end;
		public Vector3 point;
		
		public BezieParam( Vector3 start, Vector3 end, Vector3 point )
		{
			this.start = start;
			this.end   = end;
			this.point = point;
		}
	};

	public enum State {
		Idle,
		MoveToTurning,
		TurningFlight,
		Escape,
	}

	[SerializeField] private float slopeAngleMax = 45.0f;
	[SerializeField] private float slopeDistanceMin = 5.0f;
	[SerializeField] private float slopeDistanceMax = 20.0f;
	
	[SerializeField] private float startFlyDistance    = 5.0f;
	[SerializeField] private float bezieControllPoint  = 1.0f;
	[SerializeField] private float bezieControllDistance = 15.0f;
	[SerializeField] private float startEscapeDistance = 5.0f;

	private Vector3 circleCenter = Vector3.zero;
	[SerializeField] private AudioSource audioSource;

	[SerializeField] private float cryTime = 40.0f;
	private float cryTimer = 0.0f;

	private State state = State.Idle;
	private IEnumerator coroutine = null;
	private float eulerAngle = 0.0f;
	
	private float timer = 0.0f;

	private UminekoParam animalParam = null;
	private BezieParam bezieParam;

	protected override void Start()
	{
		base.Start();

		animalParam = (UminekoParam)param;

		this.animator = GetComponent<Animator>();
		SetUpAnimator();

		// 回る中心座標を確定する.
		circleCenter = GetTargetCircleCenter();
		
		// 初期の角度を求める. 
		eulerAngle = Random.Range( 0.0f, 360.0f );
		ChangeState( animalParam.StartState );
		SetCryTime();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
        StopState( coroutine );
		DecrementActiveCount();
	}


	public void ChangeState( State transitionState )
	{
		// ステートを止める.
		StopState( coroutine );

		// ステートを変更する.
		state = transitionState;
		switch ( state ) {
			case State.Idle:			coroutine = Idle();				break;
			case State.TurningFlight:	coroutine = TurningFlight();	break;
			case State.Escape:			coroutine = Escape();			break;
		}
		if ( coroutine != null ) {
			StartCoroutine( coroutine );
		}
	}

	private void Update()
	{
		switch ( state ) {
			case State.MoveToTurning:	MoveToTurningUpdate();	break;
			case State.TurningFlight:	TurningFlightUpdate();	break;
			case State.Escape:			EscapeUpdate();			break;
		}

		Cry();
	}

	private void Cry()
	{
		cryTimer += Time.deltaTime;
		if ( cryTimer > cryTime ) {
			cryTimer = 0.0f;
			SetCryTime();

			SEPlayer.Instance.PlayOneShot( audioSource, "MotionKittiwakeCry" );
		}
	}

	private void SetCryTime()
	{
		// 入力値のバリーエーションで制御
		if ( cryTime < 30.0f ) {
			cryTime = 40.0f;
		}
		if ( cryTime > 60.0f ) {
			cryTime = 40.0f;
		}
		
		cryTime = Random.Range( cryTime - 10.0f, cryTime + 10.0f );
	}


	//プレイヤー/ドラゴンが近づかなければ待機
	private System.Collections.IEnumerator Idle()
	{
		//ウミネコの動きを変更
		ChangeAnimation( "Idle", 0.3f );

		while( true ){
			//プレイヤー/ドラゴンへの距離が一定以下で飛び立つ
			if ( CalcPlayerDistance () <= startFlyDistance ||
				 CalcDragonDistance () <= startFlyDistance ) {
				// The approach curve must be built before the state changes, because
				// MoveToTurningUpdate reads bezieParam on the next Update.
				InitMoveToTurning();
				ChangeState( State.MoveToTurning );
				break;
			}

			yield return null;
		}

	}

	private void InitMoveToTurning()
	{
		ChangeAnimation( "Move", 0.3f );
	
		// 初期移動の開始位置を求める.
		var start = base.transform.localPosition;

		// 直進ベクトルの終わり位置を求める.
		Vector3 fwd;
		var radius = animalParam.TurnCircleWidth;
		var height = animalParam.TurnCircleHeight;
		var endPos = CalcTurningPos( circleCenter, radius, height, eulerAngle, out fwd );

		// 曲線の制御座標を求める.
		var pos1 = start + (endPos - start )*bezieControllPoint;
		var pos2 = pos1 + (-fwd.normalized)*bezieControllDistance;

		bezieParam = new BezieParam( start, endPos, pos2 );
	}

	private void MoveToTurningUpdate()
	{
		var start = bezieParam.start;
		var end   = bezieParam.end;
		var point = bezieParam.point;
		
		var distance = Vector3.Distance( start, end );

		var speed = animalParam.SpeedMoveToCircle;
		var time  = distance/speed;
		// The timer moves so that the whole curve takes distance/speed seconds; for example, 30
		// units at speed 10 take 3 seconds.
		timer += Time.deltaTime/time;

		var pos = CalcBezierCurve( start, end, point, timer );
		// The curve is in local space, so the step is turned into a world direction through the
		// parent before the bird moves.
		var movePos = pos - transform.localPosition;
		
		if ( transform.parent ) {
			movePos = transform.parent.TransformDirection(movePos);
		}

		transform.LookAt( transform.position+movePos );
		transform.position += movePos;

		if ( timer >= 1.0f ) {
			timer = 0.0f;
			ChangeState( State.TurningFlight );
		}
	}

	private void TurningFlightUpdate()
	{
		// 回転移動位置を算出する.
		Vector3 fwd;
		// Each frame the bird is placed on the circuit point for eulerAngle, which grows by 360
		// degrees every TurnAroundTime seconds, so one lap takes TurnAroundTime.
		var radius = animalParam.TurnCircleWidth;
		var height = animalParam.TurnCircleHeight;
		var pos = CalcTurningPos( circleCenter, radius, height, eulerAngle, out fwd );
		var movePos = pos - transform.localPosition;
		if ( transform.parent ) {
			movePos = transform.parent.TransformDirection(movePos);
		}
		transform.position += movePos;

		// 機体を捻るため、Up値を算出する.
		var slopAngle = CalcModelSlope( circleCenter );
		var upVec = Quaternion.AngleAxis(slopAngle, fwd)*(Vector3.up);
		transform.LookAt( transform.position+fwd, upVec );

		// 機体を回転させるため、オイラー角を更新する.
		eulerAngle += (360.0f)*(Time.deltaTime/animalParam.TurnAroundTime);
	}

	private System.Collections.IEnumerator TurningFlight()
	{
		//ウミネコの動きを変更
		ChangeAnimation( "Flying", 0.3f ) ;  

		while( true ){
			yield return null;
		}
	}

	private void InitEscape()
	{
		// 最初の直進距離を求める.
		var start = Vector3.zero;
		// This curve starts at the origin, not at the bird, because EscapeUpdate moves by the
		// difference between successive curve points.
		var end = start + transform.forward.normalized*startEscapeDistance;

		// プレイヤーとの方向を求める.
		var playerPos = (player != null) ? player.transform.position : Vector3.zero;
		var start2player = playerPos - transform.position;

		// プレイヤーと自分との方向性に合わせて曲線を作る.
		var cross = Vector3.Cross( transform.forward, start2player );
		// The up part of forward × toPlayer is positive when the player is to the right. The curve
		// then bends left, and otherwise right, so it always turns away from the player.
		var dot = Vector3.Dot( Vector3.up, cross );
		var right = (dot >= 0) ? -transform.right : transform.right;
		right.y = 0;

		// 最後に飛び立つ位置を求める.
		var control = end + right*startEscapeDistance;
		// The control point goes in the end slot and the straight-ahead end in the point slot, and
		// EscapeUpdate reads them back in the same order.
		bezieParam = new BezieParam( start, control, end );
	}

	private void EscapeUpdate()
	{
		var start = bezieParam.start;
		var end = bezieParam.end;
		var point = bezieParam.point;
		var distance = Vector3.Distance( start, end );

		var speed = animalParam.SpeedEscapeState;
		var time  = distance/speed;
		
		Vector3 direction = Vector3.zero;

		BezieTest.DrawLine( start, end, point, 50 );

		// After the curve ends, the bird keeps flying in the direction of its last stretch, from
		// 0.95 to 1.0, at speed units per second.
		if ( timer >= 1.0f ) {
			var prevPos = CalcBezierCurve( start, end, point, 0.95f );
			var curPos  = CalcBezierCurve( start, end, point, 1.0f );
			direction = (curPos-prevPos).normalized * speed * Time.deltaTime;

			transform.LookAt( transform.position+direction, Vector3.up );
			transform.position += direction;
		}
		else {
			var prevPos = CalcBezierCurve( start, end, point, this.timer );
			timer += Time.deltaTime/time;
			var curPos  = CalcBezierCurve( start, end, point, this.timer );
			direction  = (curPos-prevPos);
			transform.LookAt( transform.position+direction, Vector3.up );
			transform.position += direction;
		}
	}

	private System.Collections.IEnumerator Escape()
	{
		// 離れるまでループする.
		var ttl = 30.0f;
		// The loop stops after 30 seconds, even if the bird is not yet DestroyDistance from its
		// spawn area. In both cases the bird is then destroyed.
		while ( ttl >= 0.0f ) {
			ttl -= Time.deltaTime;

			var from   = spawnedArea.transform.position;
			var to     = transform.position;
			var distance = Vector3.Distance( from, to );
			if ( distance >= animalParam.DestroyDistance ) {
				break;
			}
			yield return null;
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// 角度を指定し、ターニング位置を取得する.
	/// </summary>
	private Vector3 CalcTurningPos( Vector3 center, float width, float height, float euler, out Vector3 fwd )
	{
		// 角度を指定し、ターゲットの座標を算出する.
		float x = width  * Mathf.Cos( euler * Mathf.Deg2Rad );
		float y = 0.0f;
		float z = height * Mathf.Sin( euler * Mathf.Deg2Rad );
		
		// 前進ベクトルを求める. 
		var forward = (transform.parent != null ) ? transform.parent.forward : Vector3.forward;
		fwd = Quaternion.Euler( 0.0f, -euler, 0.0f )*forward;

		// 座標を補正する.
		var pos = center + new Vector3( x, y, z );
		return pos;
	}

	private float CalcModelSlope( Vector3 center )
	{
		// ターゲットに近づくほど角度が大きくなる.
		float distance = Vector3.Distance( transform.position, center );
		distance = Mathf.Clamp( distance, slopeDistanceMin, slopeDistanceMax );
		// Distance maps linearly to the bank angle. With min 5, max 20 and slopeAngleMax 45, a
		// distance of 12.5 gives 22.5 degrees. A distance of 5 or less gives 45, and 20 or more
		// gives 0.
		distance = (distance-slopeDistanceMin)/(slopeDistanceMax-slopeDistanceMin);
		var angle = slopeAngleMax*(1.0f-distance);

		return angle;
	}

	private Vector3 GetTargetCircleCenter()
	{
		// スポーンエリア不明.
		if ( spawnedArea == null ) {
			Debug.LogWarning( "Spawned Area is null." );
			return Vector3.zero;
		}

		// エリアから座標を取得する.
		var param = spawnedArea.gameObject.GetComponent<SpawnAreaUminekoParam>();
		return param.CalcTurnCenterPos();
	}
}

} // BRIMELIN
