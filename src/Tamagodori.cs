/*
 * A ground creature run by one coroutine per State. Each of these coroutines ends by calling
 * ChangeState for the next state, except Caught, and ChangeState always stops the running
 * coroutine first. Night is read from the game timer: tamed birds go to the fixed GatherPos, and
 * wild ones sleep where they stand. Update switches Idle or Walk to Escape when the player comes
 * within 2 units. When spawner.IsTamedArea is true, Update also removes any bird that is not
 * tamed.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

namespace BRIMELIN {
[RequireComponent( typeof(UnityEngine.AI.NavMeshAgent) )]
public class Tamagodori : FieldAnimalBase
{
    /// <summary>
    /// The shared home point of tamed birds, used for the night warp, for Gather, and as Escape's
    /// limit.
    /// </summary>
    private static readonly Vector3 GatherPos = new Vector3(-7.93f, 10.29f, 15.08f);

    public enum State
    {
        Idle,    //待機
        Walk,    //移動
        Gather,  //帰巣
        Escape,  //警戒
        Sleep,	 //睡眠
        Caught,  //捕獲
    }

    private static readonly int EggSpawnHour = 6;     //たまごを産む時間

    [SerializeField] private GameObject attackEffectPrefab;
    [SerializeField] private new MotionEffectPlaySound effectPlayer;    

    private NavMeshAgent navMeshAgent = null;
    private State state = State.Idle;
    private IEnumerator coroutine = null;

    private Vector3 spawnedPos = new Vector3(0.0f, 0.0f, 0.0f);     //拠点位置を保存する（とりあえず変数で実装）

    //FieldAnimalBaseのStart()をOverrideしてる
    protected override void Start()
    {
        base.Start();

        this.animator = GetComponent<Animator>();
        SetUpAnimator();

        navMeshAgent = GetComponent<NavMeshAgent>();
        spawnedPos = transform.position;

        var initState = State.Idle;

        //飼育個体で夜なら、拠点位置付近にワープ
		if( IsNight() ){
            //飼育個体であれば
            if( IsTamed ){
                Vector3 random = Vector3.zero;
                random.x = Random.Range(-0.1f, 0.1f);
                random.z = Random.Range(-0.1f, 0.1f);

                transform.position = GatherPos + random;
                transform.rotation *= Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.up);
            }

            initState = State.Sleep;
        }

        //初期ステート
        ChangeState(initState);
    }

    public void ChangeState(State transitionState)
    {
        //ステートを止める
        StopState(coroutine);

        //ステート変更
        state = transitionState;
        switch( state ){
            case State.Idle:    coroutine = Idle();     break;
            case State.Walk:    coroutine = Walk();     break;
            case State.Gather:  coroutine = Gather();   break;
            case State.Escape:  coroutine = Escape();   break;
            case State.Sleep:   coroutine = Sleep();    break;
            case State.Caught:  coroutine = Caught();   break;
        }
        if (coroutine != null)
        {
            StartCoroutine(coroutine);
        }
    }

    private void Update()
    {
        //自然主をプレイヤーを脅かしたら狩れなくなる
        EscapeTamedAnimal();

        if( (state == State.Idle  ||
             state == State.Walk)  &&
            CalcPlayerDistance() < 2.0f ){
            ChangeState(State.Escape);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        DecrementActiveCount();

        //ステートを止める
        StopState(coroutine);
    }


    private System.Collections.IEnumerator Idle()
    {
        //たまゴドリの動きを変更
        ChangeAnimation( "Idle", 0.3f );

        //待機時間
        float waitTime = Random.Range(1.0f, 4.0f);

        // The agent velocity is set to zero on every frame of the 1–4 second wait, so the bird
        // stays in place.
        while( waitTime >= 0)
        {
            waitTime -= Time.deltaTime;
            navMeshAgent.velocity = Vector3.zero;

            yield return null;
        }

        //夜だったら
        if( IsNight() ){
            ChangeState( ((IsTamed) ? State.Gather : State.Sleep) );
        }
        else
        {
            ChangeState( State.Walk );
        }

        yield break;
    }

    private System.Collections.IEnumerator Walk()
    {
        //たまゴドリの動きを変更
        ChangeAnimation( "Move", 0.3f );

        //目的地
        var destination = CalcWalkDestination(spawnedPos, 1.0f, 6.0f);

        //移動時間
        float walkTime = Random.Range(2.0f, 8.0f);

        //移動開始
        while (walkTime >= 0)
        {
            // The destination is set again on every frame for the whole 2–8 seconds, whether or
            // not the bird arrives. The bird then goes back to Idle.
            walkTime -= Time.deltaTime;
            SetNavMeshDestination(navMeshAgent, destination);

            yield return null;
        }

        ChangeState( State.Idle );

        yield break;
    }

    private System.Collections.IEnumerator Gather()
    {
        //たまゴドリの動きを変更
        ChangeAnimation( "Move", 0.3f );

        var gatherDistance = 0.75f;
        // Gather ends only within 0.75 units of GatherPos. If the bird never gets that close, the
        // loop keeps running.
        while( Vector3.Distance(transform.position, GatherPos) > gatherDistance ){
            SetNavMeshDestination(navMeshAgent, GatherPos);
            yield return null;
        }

        var nextState = State.Idle;
        if( IsNight() ){
            nextState = State.Sleep;
        }

        ChangeState( nextState );

        yield break;
    }

    private System.Collections.IEnumerator Escape()
    {
        //たまゴドリの動きを変更
        ChangeAnimation( "Move", 0.3f );

        var escapeDistance = 5.0f;
        var gatherDistance = 12.5f;
        var nextState      = State.Idle;

        effectPlayer.MotionEffectEvents("EggBirdCry"); // Eggbird Cry SE
        // Each frame the target is one unit farther from the player on the horizontal plane. The
        // loop ends when the player is 5 or more units away, and then goes to Idle. For a tamed
        // bird it also ends at 12.5 or more units from GatherPos, and then goes to Gather.
        while (CalcPlayerDistance() < escapeDistance)
        {
            if( IsTamed && Vector3.Distance(transform.position, GatherPos) >= gatherDistance ){
                nextState = State.Gather;
                break;
            }

            var to = transform.position;
            {
                var vec = transform.position - player.position;
                vec.y = 0.0f;

                to += vec.normalized;
            }
            SetNavMeshDestination(navMeshAgent, to);

            yield return null;
        }

        ChangeState( nextState );
        yield break;
    }

    private System.Collections.IEnumerator Sleep()
    {
        //たまゴドリの動きを変更
        ChangeAnimation( "Idle", 0.3f );
        
        //夜の間は寝る
        while ( IsNight() ) {
            navMeshAgent.velocity = Vector3.zero;
            yield return null;
        }

        //状態遷移
        ChangeState(State.Idle);

        yield break;
    }

    private System.Collections.IEnumerator Caught()
    {
        //たまゴドリの動きを変更
        ChangeAnimation( "Get", 0.0f );

        // Caught never ends by itself; only another ChangeState or destroying the bird ends it.
        while (true)
        {
            navMeshAgent.velocity = Vector3.zero;
            yield return null;
        }
    }

    private bool IsNight()
    {
        var time = SingletonMonoBehaviour<GameTimer>.Instance.Timeline;

        // Hours up to 6 and from 21 on count as night, so 5.5 and 22 are night and 12 is day.
        return time <= 6.0f || time >= 21.0f;
    }

    //飼育エリアでのモブ狩りを防止する.
    private void EscapeTamedAnimal()
    {
        // 条件を満たしていない.
        if ( !spawner.IsTamedArea ) {
            return;
        }
        if ( animalCondition == null ) {
            return;
        }
        // 飼育済みである.
        if ( IsTamed ) {
            return;
        }

        animalCondition.IsSpawned = false;

        Instantiate( attackEffectPrefab, this.transform.position, player.transform.rotation );
		SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot( SEPlayer.Channel.kStandard, "FieldExtinction" );
		Destroy( gameObject );
    }
    
}//class Tamagodori

}//namespace BRIMELIN
