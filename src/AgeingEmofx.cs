/*
 * Once the particle system is no longer alive, the object is deactivated, or destroyed when
 * DieOfEld is set.
 */
using UnityEngine;

[AddComponentMenu("Sample Studio/Emotion Effects/Ageing")]
[RequireComponent(typeof(ParticleSystem))]
public class AgeingEmofx : MonoBehaviour
{
    public bool DieOfEld;

    public void LateUpdate()
    {
        if (!GetComponent<ParticleSystem>().IsAlive())
        {
            if (!DieOfEld)
                gameObject.SetActive(false);
            else
                Destroy(gameObject);
        }
    }
}
