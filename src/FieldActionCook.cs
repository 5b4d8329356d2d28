/*
 * Drives the cooking station. When Action is pressed and the inventory can take another dish, the
 * station saves the player's position, moves the camera to a fixed view, stores carried food, then
 * pauses the game and adds the recipe list scene. If the inventory is full, it pauses the game and
 * shows a dialog instead. Other code drives the cooking animation through the public methods:
 * LoadInfo chooses an animation set and interval from the music length and recipe, and
 * Cooking(true) starts a coroutine that steps through it. LoadInfo therefore has to run before
 * Cooking(true). The event ends when the recipe list, cook end or cafe menu scene unloads, which
 * restores the position and the camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityChan;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
    public class FieldActionCook : FieldAction
    {
        /// <summary>
        /// 遷移先のシーンパス
        /// </summary>
        [SerializeField, Scene]
        private string recipeListScenePath = string.Empty;

        /// <summary>
        /// Unloading the cook end or cafe menu scene ends the event, as the recipe list scene does.
        /// Unloading the cook action scene only resets the character's spring.
        /// </summary>
        [SerializeField, Scene]
        private string cookEndScenePath = string.Empty;

        [SerializeField, Scene]
        private string cafeMenuScenePath = string.Empty;

        [SerializeField, Scene]
        private string cookActionScenePath = string.Empty;

        /// <summary>
        /// Played when the event starts and again when Cooking(false) stops the cooking loop.
        /// </summary>
        [SerializeField]
        private string endAnimation = "@Idle01";

        /// <summary>
        /// Direction the character faces when the event starts.
        /// </summary>
        [SerializeField]
        private Vector3 lookAt = -Vector3.forward;

        [SerializeField]
        private Transform cameraPoint;

        [SerializeField]
        private FieldActionCookAnimHolder animHolder;

        [SerializeField]
        private FieldActionCookSEHolder cookSEHolder;

        [SerializeField]
        private GameObject dialogPrefab;

        [SerializeField]
        private LocalizedTextReference textReference;

        /// <summary>
        /// Overwritten by Initialize on each start and written back in FieldActionEnd.
        /// </summary>
        private Vector3 defaultPlayerPos = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// Seconds the coroutine waits before the first cooking clip. It is also subtracted from
        /// the music time before that time is divided among the clips.
        /// </summary>
        private float cookWaitTime = 3.0f;

        private EventAnimationHelper eventAnimationHelper;
        private RoomCameraController roomCameraController;
        private FieldActionCookAnimHolder.CookAnimations animInfo;
        /// <summary>
        /// Seconds each animation entry lasts, computed in LoadInfo.
        /// </summary>
        private float cookAnimInterval;


        /// <summary>
        /// The coroutine is started by name so that StopCoroutine with the same name can stop it.
        /// Stopping switches back to endAnimation and fades out any looping sound over 0.5 seconds.
        /// </summary>
        public void Cooking(bool isStart)
        {
            if (isStart)
            {
                this.StartCoroutine("CookActionUpdate");
            }
            else
            {
                this.eventAnimationHelper.ChangeAnimation(this.endAnimation);
                this.StopCoroutine("CookActionUpdate");
                if (SingletonMonoBehaviour<SEPlayer>.Instance.IsPlaying(SEPlayer.LoopChannel.kStandard))
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.Stop(SEPlayer.LoopChannel.kStandard, true, 0.5f);
                }
            }
        }

        /// <summary>
        /// Takes the step's cookPos horizontally but keeps the character's current height, then
        /// faces the step's LookAt transform.
        /// </summary>
        public void SetCharacterToAnimPos(int animIndex)
        {
            FieldActionCookAnimHolder.CookAnimInfo[] infoArray = this.animInfo.AnimInfo;
            FieldActionCookAnimHolder.CookAnimInfo info = infoArray[animIndex];
            Vector3 pos = infoArray[animIndex].cookPos.position;
            // Y は現在のプレイヤーの Y
            pos.y = this.eventAnimationHelper.Character.transform.position.y;
            this.eventAnimationHelper.Character.transform.position = pos;
            this.eventAnimationHelper.LookAtTarget(info.LookAt);
        }

        public void LoadInfo()
        {
            float seconds = SingletonMonoBehaviour<CookActionParam>.Instance.MusicPlayTime;
            CookingMethod method = SingletonMonoBehaviour<CookActionParam>.Instance.CookRecipe.cookingMethod;
            this.animInfo = this.animHolder.GetCookAnimFromSeconds(seconds, method);
            // The wait time is excluded and the rest is split evenly among the entries. For
            // example, 15 seconds of music with 4 entries gives (15 - 3) / 4 = 3 seconds per clip.
            this.cookAnimInterval = (seconds - this.cookWaitTime) / this.animInfo.AnimInfo.Length;
            // Preloads the sound clips of every step in the chosen set so they are ready when the
            // coroutine plays them.
            this.cookSEHolder.LoadUseCookAnimSE(this.animInfo);
        }

        // Use this for initialization
        private void Start()
        {
            this.eventAnimationHelper = new EventAnimationHelper();
            this.eventAnimationHelper.Setup();
            // StorePlayerItem pauses PauseManager before the recipe scene is added, so the helper
            // is set to keep updating while paused.
            this.eventAnimationHelper.UpdateDuringPause = true;

            this.roomCameraController = BRIMELIN.Utility.FindComponent<RoomCameraController>("RoomController");

            // Removed in OnDestroy.
            SceneSequencer.OnSceneUnloaded += this.OnSceneUnloaded;
        }

        // OnDestroy is called when the MonoBehaviour will be destroyed
        private void OnDestroy()
        {
            SceneSequencer.OnSceneUnloaded -= this.OnSceneUnloaded;
        }

        // シーンアンロード開始時
        private void OnSceneUnloaded(Scene scene)
        {
            // Unloads outside an active event are ignored.
            if (!this.IsRunning)
            {
                return;
            }

            // 特殊ケース　：　オーバーレイユーアイシーンだった場合はスルー
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene)
            {
                return;
            }

            // Leaving the recipe list, the cook end or the cafe menu scene ends the whole event.
            if (scene.path == this.recipeListScenePath ||
                scene.path == this.cookEndScenePath    ||
                scene.path == this.cafeMenuScenePath)
            {
                this.FieldActionEnd();
            }
            else if (scene.path == this.cookActionScenePath)
            {
                // ゲームから抜けた時のためにスプリングを戻しておく
                SpringManager springManager = this.eventAnimationHelper.Character.GetComponentInChildren<SpringManager>();
                if (springManager)
                {
                    springManager.ResetSpring();
                }
            }
        }

        // Update is called once per frame
        private void Update()
        {
            if (!this.IsActive)
            {
                return;
            }

            // While any standard dialog is open, including the dish-full dialog this class
            // creates, input is ignored.
            if (SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0)
            {
                return;
            }

            if (!this.IsRunning)
            {
                if (InputHelper.GetButtonDown(InputAlias.Action))
                {
                    // A full inventory pauses the game and shows a dialog whose OK callback
                    // resumes it.
                    if (SingletonMonoBehaviour<ItemInventory>.Instance.IsAddDishEnable())
                    {
                        this.FieldActionStart();
                    }
                    else
                    {
                        SingletonMonoBehaviour<PauseManager>.Instance.Pause();
                        this.CreateDialog();
                    }
                }
            }
        }

        private void FieldActionStart()
        {
            // Runs first so the position is captured before anything moves the character.
            this.Initialize();

            this.eventAnimationHelper.EventStart();
            this.eventAnimationHelper.SetEnableFullBodyIK(false);
            this.eventAnimationHelper.LookAtTarget(this.lookAt);
            this.eventAnimationHelper.ChangeAnimation(this.endAnimation);

            // 状態を保存しておく
            this.StorePlayerItem();

            this.IsRunning = true;
        }

        private void FieldActionEnd()
        {
            SingletonMonoBehaviour<PauseManager>.Instance.Resume();
            SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(false);

            // Runs only after the camera has returned, so IsRunning stays true and blocks a new
            // start during the 0.5-second move.
            Action endAction = () =>
                {
                    this.eventAnimationHelper.EventEnd(false, true);
                    this.eventAnimationHelper.SetEnableFullBodyIK(true);
                    this.IsRunning = false;
                };

            // 元の位置に戻す
            this.eventAnimationHelper.Character.transform.position = defaultPlayerPos;
            // The position is restored before the camera starts moving back.
            this.roomCameraController.MoveToNormalView(0.5f, endAction);
        }


        private IEnumerator CookActionUpdate()
        {
            // A real-time wait, so a zero Time.timeScale does not stretch it.
            yield return new WaitForSecondsRealtime(this.cookWaitTime);
            int animIndex = 0;
            {
                string anim = this.animInfo.AnimInfo[animIndex].cookAnim;
                this.eventAnimationHelper.ChangeAnimation(anim);
                this.PlayCookSE(animIndex);
                {
                    float timer = 0f;
                    while (true)
                    {
                        // タイマーインターバルを進める
                        timer += PauseManager.DeltaTime;

                        // アニメーション変わるインターバルにきた
                        if (timer >= this.cookAnimInterval)
                        {
                            // タイマーをリセット
                            timer = 0;

                            // 現在のアニメーション情報
                            FieldActionCookAnimHolder.CookAnimInfo[] infoArray = this.animInfo.AnimInfo;
                            string oldAnim = infoArray[animIndex].cookAnim;
                            Transform oldPos = infoArray[animIndex].cookPos;
                            // 次のアニメーションへ
                            ++animIndex;
                            // After the last entry the index stays there. With 3 entries it goes
                            // 0, 1, 2, 2, and so on, so the last clip keeps playing until
                            // Cooking(false) stops this loop.
                            animIndex = Mathf.Clamp(animIndex, 0, infoArray.Length - 1);

                            string newAnim = infoArray[animIndex].cookAnim;
                            Transform newPos = infoArray[animIndex].cookPos;
                            // 一個前のアニメーションか位置がちがってたら
                            if (newAnim != oldAnim || newPos.name != oldPos.name)
                            {
                                this.eventAnimationHelper.ChangeAnimation(newAnim, true, false);
                                this.PlayCookSE(animIndex);
                            }
                            // The position is reapplied at every interval, even when the step did
                            // not change.
                            this.SetCharacterToAnimPos(animIndex);
                        }
                        yield return null;
                    }
                }
            }
        }

        private void Initialize()
        {
            // Records where the character stands so FieldActionEnd can return it there.
            this.defaultPlayerPos = this.eventAnimationHelper.Character.transform.position;
        }

        /// <summary>
        /// A step with a mapped sound plays it on the standard loop channel. A step without one
        /// stops any loop still playing from the previous step, with a 0.5-second fade.
        /// </summary>
        private void PlayCookSE(int animIndex)
        {
            string animName = this.animInfo.AnimInfo[animIndex].cookAnim;
            var channel = SEPlayer.LoopChannel.kStandard;
            string keySE = this.cookSEHolder.GetCookAnimSE(animName);
            if (!string.IsNullOrEmpty(keySE))
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayLoop(channel, keySE, 0.4f);
            }
            else if(SingletonMonoBehaviour<SEPlayer>.Instance.IsPlaying(channel))
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.Stop(channel, true, 0.5f);
            }
        }

        // プレイヤーの所持しているアイテムをストックに移す
        private void StorePlayerItem()
        {
            // Food is moved to stock only when the player is carrying some.
            if (SingletonMonoBehaviour<StockFoodManager>.Instance.CheckPlayerItem())
            {
                // ストア化
                SingletonMonoBehaviour<StockFoodManager>.Instance.Store(DialogueManager.Timing.NoWait, null);
            }

            Action endAction = () =>
                {
                    SingletonMonoBehaviour<PauseManager>.Instance.Pause();
                    SceneSequencer.AddScene(this.recipeListScenePath);
                };

            // The camera moves to cameraPoint over 0.5 seconds. Only after it arrives is the game
            // paused and the recipe list scene added.
            this.roomCameraController.MoveToFixedView(this.cameraPoint.position, 0.5f, endAction);
        }

        private void CreateDialog()
        {
            // The pressed button index is ignored, and any press resumes the pause started in
            // Update.
            Action<int> action = (int value) => { SingletonMonoBehaviour<PauseManager>.Instance.Resume(); };

            // The same reference is reused for both lookups by switching its TextID between the
            // message and the button label.
            this.textReference.TextID = "MenuDialog_DishItemFull";
            string message = LocalizedTextRepository.Find(this.textReference);
            this.textReference.TextID = "MenuDialog_OK";
            string button = LocalizedTextRepository.Find(this.textReference);

            DialogueElement de = new DialogueElement();
            de.MessageText = message;
            de.AddDialogueButton(button);
            de.Prefab = this.dialogPrefab;
            de.SetOnEnterCallback(action);
            SingletonMonoBehaviour<DialogueManager>.Instance.SetDialogue(de, DialogueManager.Timing.NoWait, DialogueManager.DialogType.Standard);
        }

    }
}
