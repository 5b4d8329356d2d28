/*
 * A field creature that waits until the player or the dragon comes within escapeDistance, then
 * flies away and destroys itself. When IsEatenByDragon reports true, the param's health and
 * stamina values go to DragonStatus and the creature is removed. Update runs that eat check first.
 * It then either watches distances or, once escaping, moves by moveVec each frame, while the
 * Escape coroutine fills in moveVec.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

namespace BRIMELIN {

public class Taketonbo : FieldAnimalBase
{
	[SerializeField] private NavMeshAgent navMeshAgent;
	[SerializeField] private float escapeDistance = 2.0f;

	[SerializeField] private GameObject effectItemErase;

    public enum State {
		Idle,
		Escape,
	}
    private State currentState = State.Idle;
    private IEnumerator coroutine = null;

	TaketonboParam animalParam = null;
	private float flyingTime  = 10.0f;
	private float flyingSpeed = 2.0f;
	private Vector3 moveVec = Vector3.zero;

	protected override void Start()
	{
		base.Start();

		animalParam = (TaketonboParam)param;
		this.animator = GetComponent<Animator>();
		SetUpAnimator();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// ステートを止める.
		StopState( coroutine );
		DecrementActiveCount();
	}

	private void Update()
	{
		// プレイヤーとの距離チェック.
		if ( this.CheckDistanceToPlayer() ) {
			return;
		}

		if ( currentState == State.Escape ) {
			var moveDist = moveVec * Time.deltaTime;
			var pos = transform.position;
			pos += moveDist;
			transform.position = pos;
		}
		else {
			var playerDistance = this.CalcPlayerDistance();
			var dragonDistance = this.CalcDragonDistance();
			if ( playerDistance <= escapeDistance || dragonDistance <= escapeDistance ) {
				// Zeroing moveVec keeps the creature still during the take-off animation, because
				// Update starts applying moveVec at once.
				moveVec = Vector3.zero;
				ChangeState(State.Escape);
			}
		}
	}

	private void ChangeState(State transitionState)
	{
		// ステートを止める.
		StopState( coroutine );

		// ステート変更.
		currentState = transitionState;
		switch ( currentState ) {
			case State.Escape: {
				coroutine = Escape();
				break;
			}
		}
		if ( coroutine != null ) {
			StartCoroutine( coroutine );
		}
	}

	private IEnumerator Escape()
	{
		ChangeAnimation( "PreMove", 0.3f );
		yield return new WaitForEndOfFrame();

		AnimatorStateInfo animInfo;
		// Waits until animator layer 0 reaches the Move state. Only then is the direction set:
		// horizontal, away from the player, at 1 unit per second.
		do {
			animInfo = animator.GetCurrentAnimatorStateInfo(0);
			yield return null;
		} while ( !animInfo.IsName( "Move" ) );
		
		moveVec = this.transform.position - player.transform.position;
		moveVec.y = 0;
		moveVec = moveVec.normalized;

		var time = 0.0f;
		while ( time < flyingTime ) {
			time += Time.deltaTime;
			float y = CalcVelocity( time, 0, flyingSpeed, flyingTime );
        	moveVec.y = y;

			yield return null;
		}
		
		Destroy( gameObject );

		yield break;
	}

    /// <summary>
    /// Quintic ease-out from b to b+c over time d. With c=2 and d=10, t=0 gives 0, t=5 gives
    /// 2·((−0.5)^5+1) = 1.9375, and t=10 gives 2, so the climb rate rises fast and then levels off.
    /// </summary>
    private float CalcVelocity(float t, float b, float c, float d)
    {
        t /= d;
        t -= 1.0f;
        return c * (t * t * t * t * t + 1.0f) + b;
    }

	private bool CheckDistanceToPlayer()
	{
		// ドラゴンに食べられるか
		if ( IsEatenByDragon( animalParam.DragonEatDistance ) ) {
			var addHealthValue = animalParam.AddHealthValue;
			var addStaminaValue = animalParam.AddStaminaValue;

			SingletonMonoBehaviour<DragonStatus>.Instance.DecHealth( -addHealthValue );
			SingletonMonoBehaviour<DragonStatus>.Instance.DecStamina( -addStaminaValue );
			Instantiate( effectItemErase, this.transform.position, this.transform.rotation );
			Destroy( gameObject );
			// Returning true makes Update skip the rest of this frame after the destroy.
			return true;
		}

		return false;
	}
}

} // BRIMELIN
