/*
 * Spawns an emotion effect prefab on a target object and sets looping and start sound on the new
 * instance. It then either continues at once or waits until the effect is destroyed. A null target
 * is logged and skipped. GetSummary reports setup errors, and otherwise shows the target, the
 * effect name and the wait and loop flags.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Emotion",
                 "Emotion",
                 "感情表現表示")]
    public class Emotion : Command
    {
        [Tooltip("再生ターゲット")]
        public GameObjectData target;

        [Tooltip("感情エフェクト")]
        public EmotionEffect emotionEffect;

        [Tooltip("感情エフェクトをループ表示させる")]
        public bool loop;

        [Tooltip("感情エフェクトのオフセット")]
        public Vector3Data offset;

        [Tooltip("感情表現消えるまで待つか")]
        public bool waitUntilFinished;

        [Tooltip("再生時にSEを鳴らすか")]
        public bool isPlayOnStartSE = true;

        public override void OnEnter()
        {
            if (target.Value == null)
            {
                Debug.Log("Emotion target is null");
                Continue();
                return;
            }

            // The Vector3Data offset is passed to InstantiateEffect, and the returned GameObject
            // is the instance the component lookups below read.
            GameObject instance = emotionEffect.InstantiateEffect(target.Value, offset.Value);
            EmotionEffectEntity entity = instance.GetComponent<EmotionEffectEntity>();
            // Loop is applied only when the spawned instance carries an EmotionEffectEntity.
            if (entity != null)
            {
                entity.SetLoop(loop);
            }

            SimpleSEPlayer simpleSEPlayer = instance.GetComponent<SimpleSEPlayer>();
            // A missing SimpleSEPlayer converts to false, so the sound setting is skipped and the
            // prefab keeps its own PlayOnStart.
            if(simpleSEPlayer)
            {
                simpleSEPlayer.PlayOnStart = isPlayOnStartSE;
            }

            if (!waitUntilFinished || entity == null)
            {
                Continue();
                return;
            }

            // When waiting, nothing calls Continue here; the block resumes only when the entity's
            // destroy callback fires.
            entity.AddDestroyCallback(() => { Continue(); });
        }

        public override string GetSummary()
        {
            if (target.Value == null)
            {
                return "Error: target is null";
            }

            if (emotionEffect == null)
            {
                return "Error: emotionEffect is null";
            }

            if (emotionEffect.prefab == null)
            {
                return "Error: emotionEffect 内の prefab 指定がnullです。";
            }

            // Flags are appended in order, so with wait and loop both set the summary ends in
            // ':wait:loop'.
            string waitParameter = string.Empty;
            if (waitUntilFinished)
            {
                waitParameter = ":wait";
            }

            if (loop)
            {
                waitParameter += ":loop";
            }

            return FungusIntegrationService.GetObjectName(target) + ":" + emotionEffect.name + waitParameter;
        }
    }
}
