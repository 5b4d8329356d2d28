/*
 * A field animal whose Rigidbody follows a separate NavMeshAgent, dummyAgent, each physics step
 * with a height offset and a sine bob, while one state coroutine steers the agent. Idle wanders
 * near the spawn point and switches to Escape when it notices the player. Escape runs sideways
 * from the player's facing with a fading speed burst, then goes to Hovering or back to Idle;
 * Hovering drifts slowly and flees again. A Dragon- or Player-tagged trigger pushes the body away
 * and enters Captured, whose iTween scale chain either destroys the parent object or returns to
 * Escape, depending on IsDropItem.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN
{
    /// <summary>
    /// ヤキトリ
    /// </summary>
    public class Yakidori : FieldAnimalBase
    {
        public enum YakidoriState
        {
            Idle,
            Hovering,
            Escape,
            Captured,
        }
        [SerializeField]
        private NavMeshAgent dummyAgent = null;
        [SerializeField]
        private MotionEffectPlaySound effectPlayer = null;
        [SerializeField]
        private UnityEngine.GameObject effectPrefab = null;

        /// <summary>
        /// Extra speed and acceleration added at the start of Escape and partly bled off during
        /// flappingTime seconds.
        /// </summary>
        private float baseFlappingPower = 3.0f;

        private float flappingTime = 1.0f;

        private float escapeAngle = 140.0f;

        private YakidoriState state = YakidoriState.Idle;
        /// <summary>
        /// The running state coroutine, kept so ChangeState and OnDestroy can stop it; ChangeState
        /// stops it before starting the next one.
        /// </summary>
        private IEnumerator coroutine = null;
        private Vector3 spawnPos = new Vector3(0.0f, 0.0f, 0.0f);
        private Rigidbody rigidBody = null;
        /// <summary>
        /// Vertical gap between body and agent taken at Start and re-added every physics step so
        /// the bird keeps its flying height.
        /// </summary>
        private float defaultSubY = 0.0f;
        private YakidoriParam animalParam = null;

        /// <summary>
        /// Captured first grows to this scale, then shrinks to ContractScale if an item dropped or
        /// returns to Vector3.one if not.
        /// </summary>
        private static readonly Vector3 ExpandScale = new Vector3(2.0f, 2.0f, 2.0f);
        private static readonly Vector3 ContractScale = new Vector3(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Applied with ForceMode.VelocityChange, so the push changes velocity by 5 units/s along
        /// addForceVec regardless of mass.
        /// </summary>
        private static readonly Single addForcePower = 5.0f;
        private Vector3 addForceVec = Vector3.zero;

        // Start is called before the first frame update
        protected override void Start()
        {
            base.Start();
            animalParam = (YakidoriParam)this.param;
            rigidBody = GetComponent<Rigidbody>();
            animator = GetComponentInChildren<Animator>();

            SetUpAnimator();

            // Measured before anything moves: a body at y 1.5 and an agent at y 0.5 give an offset
            // of 1.0.
            defaultSubY = this.transform.position.y - dummyAgent.transform.position.y;

            spawnPos = transform.position;

            ChangeState(YakidoriState.Idle);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.DecrementActiveCount();
            this.StopState(coroutine);
        }

        private void FixedUpdate()
        {
            // A contact frame applies the push instead of following the agent; clearing the flag
            // makes the push happen once per contact.
            if (isContactPlayer)
            {
                rigidBody.AddForce(addForceVec * addForcePower, mode: ForceMode.VelocityChange);
                isContactPlayer = false;
            }
            else if(state == YakidoriState.Captured && IsDropItem == true)
            {
                // After a capture with a drop, the body stops tracking the agent so the gravity
                // enabled in ContractAnimation can take it.
                return;
            }
            else
            {
                this.UpdateFollowAgentMove();
            }
        }

        private void ChangeState(YakidoriState transitionState)
        {
            // The old coroutine is stopped first, since the coroutines call ChangeState themselves
            // and then yield break.
            StopState(coroutine);
            state = transitionState;
            switch (state)
            {
                case YakidoriState.Idle:
                    coroutine = Idle();
                    break;
                case YakidoriState.Hovering:
                    coroutine = Hovering();
                    break;
                case YakidoriState.Escape:
                    coroutine = NavMeshEscape();
                    break;
                case YakidoriState.Captured:
                    coroutine = Captured();
                    break;
            }
            if(coroutine != null)
                StartCoroutine(coroutine);
        }

        private void OnTriggerEnter(Collider col)
        {
            if (col.gameObject.tag != "Dragon" && col.gameObject.tag != "Player")
                return;
            if (state == YakidoriState.Captured)
                return;

            isContactPlayer = true;

            // Points from the touching object to the bird; the next FixedUpdate pushes along this
            // unit vector.
            var distance = transform.position - col.transform.position;
            addForceVec = distance.normalized;

            ChangeState(YakidoriState.Captured);
        }


        #region Coroutine
        //待機--------------------------------------------------------------------------------
        private IEnumerator Idle()
        {
            dummyAgent.speed = animalParam.IdleSpeed;

            ChangeAnimation("Idle", 0.3f);

            // Idle pauses a random 0–4 s; the notice range grows with rarity, e.g. NoticeDistance
            // 5 plus AddNoticeDistance 1 times rarity 2 gives 7.
            var t = UnityEngine.Random.Range(0.0f, 4.0f);
            while (t >= 0)
            {
                t -= Time.deltaTime;

                //プレイヤーの発見
                if (IsNoticePlayer(animalParam.NoticeDistance + (animalParam.AddNoticeDistance * rarity)))
                {
                    ChangeState(YakidoriState.Escape);
                    yield break;
                }
                yield return null;
            }

            //移動先
            var targetPos = CalcWalkDestination(spawnPos, 0.0f, 5.0f);
            SetNavMeshDestination(dummyAgent, targetPos);

            //パスが完成するまで待機
            var searchCount = 0;
            // Waits at most 10 frames for a path, then goes on anyway; if none came, the walking
            // loop exits at once and Idle restarts.
            while (dummyAgent.hasPath == false)
            {
                searchCount++;
                if(searchCount >= 10)
                {
                    break;
                }
                yield return null;
            }

            //移動アニメーションに切り替え
            ChangeAnimation("Move", 0.3f);

            //歩いている途中
            t = 5.0f;
            // Walking lasts while the agent has a path, capped at 5 s, then Idle starts over with
            // a new pause.
            while (dummyAgent.hasPath == true)
            {
                t -= Time.deltaTime;
                if (t < 0.0f)
                    break;

                //プレイヤーの発見
                if (IsNoticePlayer(animalParam.NoticeDistance + (animalParam.AddNoticeDistance * rarity)))
                {
                    ChangeState(YakidoriState.Escape);
                    yield break;
                }
                yield return null;

            }
            ChangeState(YakidoriState.Idle);
        }

        //ホバリング
        private IEnumerator Hovering()
        {
            //待機アニメーション
            ChangeAnimation("Idle", 0.3f);

            //ホバリングする時間が終わるまで
            float t = animalParam.HoveringTime;
            // Hovering uses a quarter of the escape offset each frame, so it drifts slowly before
            // fleeing again.
            while (t >= 0.0f)
            {
                t -= Time.deltaTime;
                SetNavMeshEscapeDestination(0.25f);
                yield return null;
            }

            ChangeState(YakidoriState.Escape);

        }

        //逃げる
        private IEnumerator NavMeshEscape()
        {
            ChangeAnimation("Run", 0.3f);
            effectPlayer.MotionEffectEvents("BirdCry");

            //フラッピング力
            float flappingPower = baseFlappingPower + (rarity * animalParam.AddFlapSpeed);
            dummyAgent.speed = animalParam.BaseEscapeSpeed + (animalParam.AddSpeed * rarity) + flappingPower;
            dummyAgent.acceleration = animalParam.BaseEscapeAcceleration + (animalParam.AddAcceleration * rarity) + flappingPower;

            var t = flappingTime;
            while (t >= 0.0f)
            {
                t -= Time.deltaTime;
                // The cut shrinks as t falls; over flappingTime 1 s it sums to about half of
                // flappingPower, so in that example speed ends near 2 above the escape base.
                dummyAgent.speed -= flappingPower * (t / flappingTime) * Time.deltaTime;
                dummyAgent.acceleration -= flappingPower * (t / flappingTime) * Time.deltaTime;
                SetNavMeshEscapeDestination(1.0f);
                yield return null;
            }

            t = animalParam.ContinuousFlightTime;
            // Keeps fleeing while the player stays within ReturnToIdleDistance; if
            // ContinuousFlightTime runs out first it hovers, and once far enough it idles.
            while (CalcPlayerDistance() <= animalParam.ReturnToIdleDistance)
            {
                t -= Time.deltaTime;
                if (t < 0.0f)
                {
                    ChangeState(YakidoriState.Hovering);
                    yield break;
                }
                SetNavMeshEscapeDestination(1.0f);
                yield return null;
            }

            ChangeState(YakidoriState.Idle);

        }

        //捕獲
        private IEnumerator Captured()
        {
            ChangeAnimation("Drop", 0.3f);
            // The coroutine only starts the drop, the sound and the scale chain; iTween callbacks
            // finish the capture.
            DropItem(transform.position + animalParam.DropItemOffset);

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kFieldMeat);
            StartDestroyAnimation();

            dummyAgent.velocity = Vector3.zero;

            yield break;

        }
        #endregion

        private void UpdateFollowAgentMove()
        {
            var position = dummyAgent.transform.position;
            // A bob of 0.2 units with a 2.5 s period (0.4 cycles per second) on top of the height
            // offset from Start.
            position.y += (defaultSubY + CalcUpDownY(0.4f, 0.2f, Time.time));

            rigidBody.MovePosition(position);

            LookRotation();
        }

        private void LookRotation()
        {
            // Escape turns toward the player through LookAtToPlayer, Idle copies the agent's
            // heading, and the other states keep the current rotation.
            if (state == YakidoriState.Escape)
                LookAtToPlayer(escapeAngle * Time.deltaTime, true);
            else if (state == YakidoriState.Idle)
                transform.rotation = dummyAgent.transform.rotation;

        }

        private float CalcUpDownY(float upDownSpeed, float upDownHeight, float t)
        {
            // Turns time into an angle of 360 × t × speed degrees; at speed 0.4 and t 0.625 that
            // is 90°, giving +upDownHeight.
            float cos = 360 * t * upDownSpeed * Mathf.Deg2Rad;
            return Mathf.Sin(cos) * upDownHeight;
        }

        /// <summary>
        /// Picks the side of the player's facing line the bird is on, turns the player's flat
        /// forward 60° toward that side, and targets a point that far along it: escape speed 5 at
        /// power 0.25 gives 1.25 units.
        /// </summary>
        private void SetNavMeshEscapeDestination(float power)
        {
            if (player == null)
                return;

            Vector3 playerFront = transform.position - player.position;
            playerFront.y = 0.0f;

            Vector3 forward = player.forward;
            forward.y = 0.0f;
            var isRight = IsVecRight(forward, playerFront);
            var sign = isRight ? 1 : -1;

            Vector3 playerRight = player.forward;
            playerRight.y = 0;
            playerRight = (Quaternion.AngleAxis(sign * 60.0f, Vector3.up) * playerRight);

            var speed = (animalParam.BaseEscapeSpeed + (animalParam.AddSpeed * rarity)) * power;
            var vec = speed * playerRight.normalized;

            SetNavMeshDestination(dummyAgent, transform.position + vec);
        }

        private void StartDestroyAnimation()
        {
            // Grows to 2× in 0.2 s; iTween then calls ContractAnimation by name, so renaming that
            // method breaks the chain.
            var time = 0.2f;
            var action = "ContractAnimation";
            this.ScaleAnimation(ExpandScale, time, iTween.EaseType.easeOutCubic, action);
        }

        private void ContractAnimation()
        {
            var time = 0.8f;
            // Gravity is turned on only when an item dropped, which matches FixedUpdate no longer
            // following the agent in that case.
            if (IsDropItem)
                rigidBody.useGravity = true;
            var scale = IsDropItem ? ContractScale : Vector3.one;
            var action = IsDropItem ? "DestroyWithEffect" : "SetEscapeState";
            this.ScaleAnimation(scale, time, iTween.EaseType.easeInCubic, action);

        }

        private void DestroyWithEffect()
        {
            this.CreateEffectToPlayer(effectPrefab, this.transform, player, 1, 0.8f, 1.0f, false);
            // Removes the parent object, so the bird must have a parent; without one this line
            // throws.
            Destroy(transform.parent.gameObject);
        }

        private void SetEscapeState()
        {
            this.ChangeState(YakidoriState.Escape);
        }

        private void ScaleAnimation(Vector3 scale, float time, iTween.EaseType easeType, string callback)
        {
            iTween.ScaleTo(gameObject, iTween.Hash("x", scale.x,
                "y", scale.y, "z", scale.z, "time", time, "isLocal", true, "easetype", easeType,
                "oncompletetarget", gameObject, "oncomplete", callback));
        }
    }
}
