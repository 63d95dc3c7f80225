/*
 * Plays the splash and ripple particles the first time a collider with the configured tag enters
 * this trigger, then stays quiet until Reset re-arms it; the buoyancy controller calls Reset on
 * each object change.
 */
using UnityEngine;

public class GARNOVO091006_Liquid : MonoBehaviour
{
    #region Private Variables

    [SerializeField]
    private string str_objectTag;

    [SerializeField]
    private ParticleSystem ps_splash;

    [SerializeField]
    private ParticleSystem ps_ripples;

    private bool isPlarticleSystemsPlayed;

    #endregion

    #region Trigger Event

    private void OnTriggerEnter(Collider _collider)
    {
        if (_collider.CompareTag(str_objectTag) && !isPlarticleSystemsPlayed)
        {
            isPlarticleSystemsPlayed = true;
            PlayParticleSystems();
        }
    }

    private void PlayParticleSystems()
    {
        ps_splash.Play();
        ps_ripples.Play();
    }

    #endregion

    #region Public Function

    public void Reset()
    {
        isPlarticleSystemsPlayed = false;
    }

    #endregion
}
