/*
 * Drives a thruster part's looping sound and trail from its key. Pressing the key sets a goal
 * volume and shows the trail. Each active frame, WhileActive eases the base class's audio source
 * volume toward that goal. Releasing the key sets the goal back to the inactive level and hides
 * the trail at once. Deactivating the part drops the volume straight to the inactive level instead
 * of easing.
 */
using UnityEngine;

public class ReactorComponent : ShipComponentBase
{
    [Range(0.0f, 1)]
    [SerializeField]
    private float               InactiveReactorVolume;
    [Header("Reactors function")]
    [Range(0.0f, 1)]
    [SerializeField]
    private float               ActiveReactorVolume             = 0.5f;

    [SerializeField]
    private float               AudioTransitionDuration         = 5;

    [SerializeField]
    private GameObject          TrailObject;

    private ParticleSystem      TrailParticle;

    /// <summary>
    /// Goal that GetReactorVolume eases toward; it is set only by the key hooks.
    /// </summary>
    private float               m_GoalVolume;

    protected override void Start()
    {
        base.Start();

        // A zero inactive volume stops the audio source here rather than leaving it playing
        // silently.
        SetShipVolume(InactiveReactorVolume);
        SetTrailState(false);

        // The particle system is looked up among inactive objects too, since the trail was just
        // hidden, so SetTrailState can restart it on the next key press.
        if (TrailObject)
        {
            TrailParticle = TrailObject.GetComponentInChildren<ParticleSystem>(true);
        }
    }

    public override void WhileActive()
    {
        base.WhileActive();
        SetShipVolume(GetReactorVolume());
    }

    private void SetShipVolume(float volume)
    {
        ShipAudioSource.volume = volume;

        // Exactly zero stops playback; any other value starts the loop if it is not already
        // playing.
        if (volume == 0)
        {
            ShipAudioSource.Stop();
        }
        else if(!ShipAudioSource.isPlaying)
        {
            ShipAudioSource.Play();
        }
    }

    private float GetReactorVolume()
    {
        // Moves a fraction AudioTransitionDuration*deltaTime of the remaining gap each frame, e.g.
        // 0.1 toward 0.5 with fraction 0.25 gives 0.2.
        return Mathf.Lerp(ShipAudioSource.volume, m_GoalVolume, AudioTransitionDuration * Time.deltaTime);
    }

    private void SetGoalVolume(float volume)
    {
        m_GoalVolume = volume;
    }

    private void SetTrailState(bool active)
    {
        if (!TrailObject)
        {
            return;
        }

        if (active)
        {
            // The particle system is only replayed if it is not already running, so a held key
            // does not restart the trail.
            TrailObject.SetActive(true);
            if (TrailParticle && !TrailParticle.isPlaying)
            {
                TrailParticle.Play();
            }

        }
        else
        {
            TrailObject.SetActive(false);
        }
    }

    public override void OnComponentActivated()
    {
    }

    public override void OnComponentDeactivated()
    {
        // Sets the volume directly, because WhileActive, which does the easing, no longer runs
        // once the part is inactive.
        SetShipVolume(InactiveReactorVolume);
        SetTrailState(false);
    }

    public override void OnCreationModeChanged(bool newValue)
    {
    }

    public override void OnQuantumStateChanged(bool quantumState)
    {
    }

    public override void OnComponentKeyPressed()
    {
        SetGoalVolume(ActiveReactorVolume);
        SetTrailState(true);
    }

    public override void OnComponentKeyReleased()
    {
        SetGoalVolume(InactiveReactorVolume);
        SetTrailState(false);
    }
}
