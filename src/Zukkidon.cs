/*
 * A field animal moved by its own NavMeshAgent, with ChangeState stopping the current coroutine
 * and starting one per state. It idles and wanders near its spawn point until IsSightPlayer spots
 * the player by distance and view cone, then threatens, and rushes if the player comes within
 * RushDistance. Each Rush frame steers toward the player and calls HeadAttack, which acts only
 * after the ZukkidonHead trigger has flagged player contact; an obstacle hit reported by the head
 * stuns it instead. A dragon attack that finishes close enough captures it, and both capture and
 * stun drop an item and destroy the object.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

namespace BRIMELIN
{
    /// <summary>
    /// 犬
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(NavMeshAgent))]
    public class Zukkidon : FieldAnimalBase, ICharacterAnimationEventsReceiver
    {
        /// <summary>
        /// Seconds Stunned holds the fallen pose before the effect and the item drop.
        /// </summary>
        protected static readonly float DropMotionWait = 1.4f;
        /// <summary>
        /// Duration passed with the knockback force to PlayerController.SetOutsideForce.
        /// </summary>
        protected static readonly float AttackForceTime = 0.6f;

        #region SerializeField
        /// <summary>
        /// 威嚇時表示パーティクル
        /// </summary>
        [SerializeField]
        private PlayParticleAttachment particleAttachment = null;
        /// <summary>
        /// 突撃攻撃エフェクト
        /// </summary>
        [SerializeField]
        private GameObject attackEffectPrefab = null;
        /// <summary>
        /// Handed to particleAttachment when stunned.
        /// </summary>
        [SerializeField]
        private GameObject emotionDiscontent = null;

        /// <summary>
        /// Resolved to a format string whose {0} receives the lost dish's name.
        /// </summary>
        [SerializeField]
        private LocalizedTextReference textReference = null;
        #endregion

        /// <summary>
        /// Zero, so the starting velocity SetNavMeshParam gives comes only from RarityAddVelocity
        /// times rarity.
        /// </summary>
        private float baseVelocity = 0f;
        /// <summary>
        /// Angular speed for walking; Rush and GoBack use four times this, 180.
        /// </summary>
        private float baseAgentAngular = 45.0f;
        private Vector3 spawnPos = new Vector3(0.0f, 0.0f, 0.0f);
        #region private変数群
        private NavMeshAgent navMeshAgent = null;
        /// <summary>
        /// The running state coroutine, stopped by ChangeState and OnDestroy.
        /// </summary>
        private IEnumerator coroutine = null;
        private ZukkidonState state = ZukkidonState.WalkAround;

        /// <summary>
        /// May be absent; VisibleAttachment checks it before use.
        /// </summary>
        EventSceneAnimationChanger animationChanger = null;
        private FieldActionDragonAttackObject dragonAttack = null;  // 攻撃用オブジェクト
        private ZukkidonParam animalParam = null;
        /// <summary>
        /// Holds the player-contact flag that HeadAttack reads and clears.
        /// </summary>
        private ZukkidonHead zukkidonHead = null;
        #endregion

        #region Enum
        public enum ZukkidonState
        {
            WalkAround,
            Notice,
            Rush,
            WaitCapture,
            Captured,
            Stunned,
            GoBack,
        }
        #endregion



        #region Event
        /// <summary>
        /// Called by ZukkidonHead on an obstacle hit; only a rush can end in a stun.
        /// </summary>
        public void HeadClush()
        {
            if (state != ZukkidonState.Rush)
                return;
            ChangeState(ZukkidonState.Stunned);
        }

        /// <summary>
        /// Runs every Rush frame but acts only when the head has flagged contact, the state is
        /// Rush, no scene load is running, and both a target and an active player exist.
        /// </summary>
        public void HeadAttack(Transform targetPlayer)
        {
            if (zukkidonHead.IsContactPlayer == false)
                return;
            if (state != ZukkidonState.Rush)
                return;

            if (SingletonMonoBehaviour<SceneSequencer>.IsNullInstance)
                return;
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading)
                return;

            if (targetPlayer == null)
                return;
            if (PlayerController.ActiveInstance == null)
                return;

            //料理を１つ吹っ飛ばす
            var dishList = SingletonMonoBehaviour<ItemInventory>.Instance.DishList;
            // With any dishes carried, one picked by Random.Range(0, Length) is removed and
            // logged; the array read before removal still supplies the name and icon.
            if (dishList.Length > 0)
            {
                var index = UnityEngine.Random.Range(0, dishList.Length);
                SingletonMonoBehaviour<ItemInventory>.Instance.RemoveDish(dishList[index]);

                var formatText = LocalizedTextRepository.Find(textReference);
                var message = string.Format(formatText, dishList[index].Dish.GetLocalizedName());
                var sprite = dishList[index].Dish.Recipe.dishIcon;
                SingletonMonoBehaviour<ActionLogWindow>.Instance.AddLog(message, sprite);
            }


            // The push goes to the side of the dog's forward line the player is on: a player to
            // the right gets +transform.right times AttackPower.
            Vector3 playerFront = targetPlayer.position - transform.position;
            var isRight = IsVecRight(transform.forward, playerFront);
            Vector3 add = isRight == false ? -transform.right : transform.right;
            Vector3 force = add.normalized * animalParam.AttackPower;

            //吹っ飛ばし
            PlayerController.ActiveInstance.SetOutsideForce(force, Zukkidon.AttackForceTime);

            //接触判定の無効化
            zukkidonHead.IsContactPlayer = false;

            // The contact flag was just cleared, so another hit needs a new OnTriggerEnter on the
            // head. Effects start 20% of the way from the player to the camera, and three are
            // spaced 0.3 apart along the push direction, raised 0.1.
            var playerTop = Vector3.Lerp(targetPlayer.position, Camera.main.transform.position, 0.2f);
            for (int i = 0; i < 3; i++)
            {
                var createPos = add.normalized * (float)i * 0.3f;
                createPos.y += 0.1f;
                this.CreateEffect(attackEffectPrefab, playerTop + createPos, 1.0f, false);
            }
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kFieldDustsmoke); //.pfc_30_ipacton_field
        }

        /// <summary>
        /// Subscribed to OnActionStart in Start; does nothing.
        /// </summary>
        public void DragonAttackStart()
        {

        }

        public void DragonAttackFinished()
        {
            // Squared distances avoid a square root: with CapturedDistance 2, capture happens when
            // the squared gap to the dragon head is 4 or less.
            float fromDistanceSq = (dragonAttack.DragonHead.position - transform.position).sqrMagnitude;
            float distance = animalParam.CapturedDistance;
            if (fromDistanceSq <= distance * distance)
            {
                GameObject.Destroy(dragonAttack.gameObject);
                ChangeState(ZukkidonState.Captured);
            }
        }
        #endregion


        // Start is called before the first frame update
        protected override void Start()
        {
            base.Start();
            // param must hold a ZukkidonParam or this cast throws.
            animalParam = (ZukkidonParam)this.param;

            SetRarityViewer();

            navMeshAgent = GetComponent<NavMeshAgent>();
            animator = GetComponent<Animator>();

            spawnPos = transform.position;
            SetUpAnimator();

            animationChanger = GetComponentInChildren<EventSceneAnimationChanger>();

            // StartCoroutine runs WalkAround up to its first yield at once, so navMeshAgent,
            // animalParam and spawnPos must already be set.
            ChangeState(ZukkidonState.WalkAround);

            dragonAttack = GetComponentInChildren<FieldActionDragonAttackObject>();
            // Paired with the unsubscription in OnDestroy.
            dragonAttack.OnActionStart += DragonAttackStart;
            dragonAttack.OnActionFinished += DragonAttackFinished;

            this.zukkidonHead = this.GetComponentInChildren<ZukkidonHead>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            //１つだけ処理を止める
            StopState(coroutine);
            DecrementActiveCount();
            dragonAttack.OnActionStart -= DragonAttackStart;
            dragonAttack.OnActionFinished -= DragonAttackFinished;
        }

        private void ChangeState(ZukkidonState transitionState)
        {
            // Stops the old coroutine first; the coroutines call ChangeState themselves and then
            // yield break.
            StopState(coroutine);
            state = transitionState;
            switch (state)
            {
                case ZukkidonState.WalkAround:
                    coroutine = WalkAround();
                    break;
                case ZukkidonState.Notice:
                    coroutine = Notice();
                    break;
                case ZukkidonState.Rush:
                    coroutine = Rush();
                    break;
                case ZukkidonState.WaitCapture:
                    coroutine = WaitCapture();
                    break;
                case ZukkidonState.Captured:
                    coroutine = Captured();
                    break;
                case ZukkidonState.Stunned:
                    coroutine = Stunned();
                    break;
                case ZukkidonState.GoBack:
                    coroutine = GoBack();
                    break;
            }
            if (coroutine != null)
                StartCoroutine(coroutine);
        }

        #region Coroutine
        private IEnumerator WalkAround()
        {
            var speed = animalParam.BaseAgentWalkSpeed;
            var anglerSpeed = baseAgentAngular;
            SetNavMeshParam(speed, anglerSpeed, true);

            ChangeAnimation("Idle", 0.3f);

            // At rarity 0 the idle pause is 3–10 s; at MaxRarity it is 3–5 s.
            var waitMax = 10.0f - ((rarity / MaxRarity) * 5.0f);
            var waitTime = UnityEngine.Random.Range(3.0f, waitMax);
            var t = 0.0f;
            while (t < waitTime)
            {
                // Zeroing velocity every frame holds the dog in place while it waits.
                navMeshAgent.velocity = Vector3.zero;
                t += Time.deltaTime;


                //視界内にプレイヤーがいたら
                if (IsSightPlayer())
                {
                    this.ChangeState(ZukkidonState.Notice);
                    yield break;
                }

                yield return null;
            }

            //移動地点の決定
            var destination = CalcWalkDestination(spawnPos, 2.0f, 8.0f);
            // The point is chosen around the spawn point with the arguments 2 and 8; stopping
            // distance 1 matches the arrival check below.
            SetNavMeshDestination(navMeshAgent, destination);
            navMeshAgent.stoppingDistance = 1f;

            ChangeAnimation("Walk", 0.3f);

            t = 0.0f;
            // Walks until within 1 unit or until 8 s pass, then starts WalkAround again with a new
            // pause.
            while (Vector3.Distance(transform.position, destination) >= 1.0f)
            {
                t += Time.deltaTime;
                if (t >= 8.0f)
                    break;

                //視界内にプレイヤーがいたら
                if (IsSightPlayer())
                {
                    this.ChangeState(ZukkidonState.Notice);
                    yield break;
                }

                yield return null;
            }
            ChangeState(ZukkidonState.WalkAround);
        }

        //プレイヤーを発見
        private IEnumerator Notice()
        {
            // Agent rotation is turned off below so LookAtToPlayer alone sets the facing during
            // Notice.
            ChangeAnimation("Notice", 0.3f);

            //一定時間後、プレイヤーを見詰める
            navMeshAgent.updateRotation = false;

            particleAttachment.InstantiateParticle();

            // One turn step of 360 × deltaTime degrees, a single frame's share of a full turn.
            LookAtToPlayer(360 * Time.deltaTime, false);

            float wait = 1.0f;
            while (wait >= 0.0f)
            {
                navMeshAgent.velocity = Vector3.zero;
                wait -= Time.deltaTime;
                yield return null;
            }

            ChangeAnimation("Threat", 0.3f);

            //プレイヤーが近く/パーティクルが終わる時間　停滞する
            wait = animalParam.ThreatResetTime;
            // For ThreatResetTime seconds the dog stands and slowly faces the player; coming
            // within RushDistance starts Rush, otherwise it returns to WalkAround.
            while (wait >= 0.0f)
            {
                navMeshAgent.velocity = Vector3.zero;
                LookAtToPlayer(30 * Time.deltaTime, false);
                wait -= Time.deltaTime;
                if (CalcPlayerDistance() <= animalParam.RushDistance)
                {
                    this.ChangeState(ZukkidonState.Rush);
                    yield break;
                }
                yield return null;
            }

            ChangeState(ZukkidonState.WalkAround);

        }

        //突撃する
        private IEnumerator Rush()
        {
            // Example: BaseAgentRunSpeed 6 plus RarityAddSpeed 1 times rarity 2 gives 8; rotation
            // update is off, so steering is manual.
            var speed = animalParam.BaseAgentRunSpeed + (animalParam.RarityAddSpeed * rarity);
            var anglerSpeed = baseAgentAngular * 4.0f;
            SetNavMeshParam(speed, anglerSpeed, false);

            float t = animalParam.RushTime;
            ChangeAnimation("Run", 0.3f);

            while (t >= 0.0f)
            {
                //プレイヤーの追従を止める
                if (IsWithinActiveArea() == false)
                {
                    // Leaving the active area ends the chase and sends the dog back to spawn.
                    this.ChangeState(ZukkidonState.GoBack);
                    yield break;
                }
                t -= Time.deltaTime;

                // The homing turn per second grows with rarity, so rarer dogs curve toward the
                // player faster.
                var euler = animalParam.BaseHomingAngle + (animalParam.AddHomingAngle * rarity);
                LookAtToPlayer(euler * Time.deltaTime, false);

                // The target is always one unit ahead, so the agent runs straight along whatever
                // facing the turn above gave.
                var dest = transform.position + transform.forward;
                SetNavMeshDestination(navMeshAgent, dest);
                navMeshAgent.stoppingDistance = 0.1f;

                //攻撃
                HeadAttack(player);

                yield return null;
            }

            // Turns agent rotation back on before wandering again.
            SetNavMeshParam(speed, anglerSpeed, true);
            ChangeState(ZukkidonState.WalkAround);
            yield break;
        }

        //プレイヤーを見失った
        private IEnumerator GoBack()
        {
            var speed = animalParam.BaseAgentRunSpeed + (animalParam.RarityAddSpeed * rarity);
            var anglerSpeed = baseAgentAngular * 4.0f;
            SetNavMeshParam(speed, anglerSpeed, true);
            SetNavMeshDestination(navMeshAgent, spawnPos);
            navMeshAgent.stoppingDistance = 0.3f;

            // Heads for spawn for a fixed 10 s, whether or not it arrives, then wanders.
            float t = 10.0f;
            while (t >= 0.0f)
            {
                t -= Time.deltaTime;
                yield return null;
            }

            ChangeState(ZukkidonState.WalkAround);
            yield break;
        }

        //捕獲待ち
        private IEnumerator WaitCapture()
        {
            // Zero speed and turn rate leave the dog standing in its idle pose.
            var speed = 0.0f;
            var anglerSpeed = 0.0f;
            SetNavMeshParam(speed, anglerSpeed, true);

            ChangeAnimation("Idle", 0.3f);

            navMeshAgent.velocity = Vector3.zero;

            this.StopState(coroutine);

            yield break;
        }

        //捕獲される
        private IEnumerator Captured()
        {
            ChangeAnimation("Drop", 0.3f);

            navMeshAgent.velocity = Vector3.zero;

            // Effect scale is the rounded local X scale, e.g. 1.4 gives 1 and 1.6 gives 2.
            var scale = Mathf.RoundToInt(this.transform.localScale.x);
            this.CreateEffectToPlayer(attackEffectPrefab, this.transform, player, scale, 0.8f, scale, false);

            // One frame passes between the effect and the drop.
            yield return null;

            DropItem(transform.position + animalParam.DropItemOffset);

            // Held still for half a second after the drop, then the whole GameObject is destroyed.
            float wait = 0.5f;
            while (wait > 0.0f)
            {
                wait -= Time.deltaTime;
                navMeshAgent.velocity = Vector3.zero;
                yield return null;
            }

            Destroy(this.gameObject);

            yield break;
        }

        //気絶する
        private IEnumerator Stunned()
        {
            if (dragonAttack != null)
                dragonAttack.enabled = false;

            const float speed = 0.0f;
            const float anglerSpeed = 0.0f;
            SetNavMeshParam(speed, anglerSpeed, true);

            ChangeAnimation("Drop", 0.3f);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kFieldDustsmoke);
            particleAttachment.InstantiateParticle(emotionDiscontent);

            // Waits DropMotionWait, 1.4 s, holding still before the effect and a drop one unit
            // above the dog.
            float wait = DropMotionWait;
            while (wait > 0.0f)
            {
                wait -= Time.deltaTime;
                navMeshAgent.velocity = Vector3.zero;
                yield return null;
            }

            //エフェクト
            var scale = Mathf.RoundToInt(this.transform.localScale.x);
            this.CreateEffectToPlayer(attackEffectPrefab, this.transform, player, scale, 0.8f, scale, false);
            yield return null;

            DropItem(transform.position + Vector3.up);

            wait = 0.5f;
            while (wait > 0.0f)
            {
                wait -= Time.deltaTime;
                navMeshAgent.velocity = Vector3.zero;
                yield return null;
            }

            Destroy(this.gameObject);

            yield break;
        }
        #endregion

        #region method
        /// <summary>
        /// NavMeshAgentの移動用変数のセット
        /// </summary>
        /// <param name="speed"></param>
        /// <param name="anglerSpeed"></param>
        /// <param name="isUpdateRot"></param>
        private void SetNavMeshParam(float speed, float anglerSpeed, bool isUpdateRot)
        {
            navMeshAgent.speed = speed;
            navMeshAgent.angularSpeed = anglerSpeed;
            navMeshAgent.updateRotation = isUpdateRot;
            // Also sets an initial velocity along the dog's forward: baseVelocity 0 plus
            // RarityAddVelocity 0.5 times rarity 2 gives 1 unit/s.
            navMeshAgent.velocity = transform.forward * (baseVelocity + (animalParam.RarityAddVelocity * rarity));
        }

        /// <summary>
        /// Beyond VisibleDistance never; within NoticeDistance always, whatever the facing; between
        /// the two only if the angle from forward to the player is within BaseFieldOfView plus
        /// RarityAddView times rarity.
        /// </summary>
        private bool IsSightPlayer()
        {
            //プレイヤーとの距離を計算
            var distance = CalcPlayerDistance();

            if (distance >= animalParam.VisibleDistance)
                return false;

            if (distance <= animalParam.NoticeDistance)
                return true;

            Vector3 toPlayer = player.position - transform.position;
            float dotHead = Vector3.Dot(transform.forward, toPlayer.normalized);
            float arcHead = Mathf.Acos(dotHead) * Mathf.Rad2Deg;

            // The angle is measured from forward, so a field of view of 60 covers 120° in total.
            return (animalParam.BaseFieldOfView + (animalParam.RarityAddView * rarity)) >= arcHead;
        }
        /// <summary>
        /// True when the player is more than 90° from the dog's forward, that is, behind it.
        /// </summary>
        private bool IsOvertakePlayer()
        {
            var dot = Vector3.Dot(transform.forward.normalized, (player.position - transform.position).normalized);
            var angle = Mathf.Acos(dot) * Mathf.Rad2Deg;
            return angle > 90.0f;
        }

        private Vector3 CalcNearestThicketPos()
        {
            // Scans the children of the spawner's ZukkidonThickets object for the one nearest the
            // dog; with no children, reading thickets[0] throws.
            var grass = Utility.FindDeepChild(spawner.transform, "ZukkidonThickets", false);
            var thickets = new Transform[grass.childCount];

            for (int i = 0; i < thickets.Length; i++)
                thickets[i] = grass.GetChild(i).transform;

            int nearestIndex = 0;
            var nearestDistance = Vector3.Distance(this.transform.position, thickets[0].position);

            for (int index = 1; index < thickets.Length; index++)
            {
                var distance = Vector3.Distance(this.transform.position, thickets[index].position);
                // Strict comparison keeps the earlier thicket on a tie.
                if (nearestDistance > distance)
                {
                    nearestDistance = distance;
                    nearestIndex = index;
                }
            }
            return thickets[nearestIndex].position;
        }
        #endregion

        #region callback
        protected override void DropItem(Vector3 dropPos)
        {
            // Adds the meat sound after the base drop.
            base.DropItem(dropPos);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kFieldMeat);
        }
        #endregion

        #region 拡張キャラクターイベント//CharacterAnimationEvents
        /// <summary>
        /// Interface receiver methods; only VisibleAttachment does anything, and only when an
        /// EventSceneAnimationChanger was found.
        /// </summary>
        public void ChangeFace(string clipName)
        {
        }

        public void ChangeEye(string clipName)
        {
        }

        public void ChangeEmotion(string clipName)
        {
        }

        public void ChangeMesh(string meshName)
        {
        }

        public void VisibleMesh(string meshName)
        {
        }

        public void InvisibleMesh(string meshName)
        {
        }

        public void VisibleAttachment(string meshName)
        {
            if (animationChanger)
            {
                animationChanger.VisibleAttachment(meshName);
            }
        }

        public void InvisibleAttachment(string meshName)
        {
        }
        #endregion
    }
}
