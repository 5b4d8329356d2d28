/*
 * Keeps reusable copies of one particle prefab under this object. PlayParticle takes the first
 * listed system that is not playing, or instantiates a new child when all are busy. It then moves
 * that system to the given local or world position and plays it. The list only grows; systems are
 * never removed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    public class ParticleEffectPool : MonoBehaviour
    {
        [SerializeField]
        private GameObject particlePrefab;

        [SerializeField]
        private List<ParticleSystem> particleList = new List<ParticleSystem>();

        public void PlayParticle(Vector3 pos, bool isLocal = true)
        {
            var particle = GetUseableParticle();
            if (isLocal)
            {
                particle.transform.localPosition = pos;
            }
            else
            {
                particle.transform.position = pos;
            }
            particle.Play();
        }

        private ParticleSystem GetUseableParticle()
        {
            for (int i = 0; i < particleList.Count; i++)
            {
                if (!particleList[i].isPlaying)
                {
                    return particleList[i];
                }
            }

            return CreateNewParticle();
        }

        private ParticleSystem CreateNewParticle()
        {
            // The copy is parented with its local transform kept; a prefab with no ParticleSystem
            // on its root or children yields null and adds nothing to the list.
            var obj = Instantiate(particlePrefab, Vector3.zero, Quaternion.identity);
            obj.transform.SetParent(transform, false);
            var particle = obj.GetComponent<ParticleSystem>();
            if (particle == null)
            {
                particle = obj.GetComponentInChildren<ParticleSystem>();
            }
            if (particle)
            {
                particleList.Add(particle);
            }
            return particle;
        }
    }
}
