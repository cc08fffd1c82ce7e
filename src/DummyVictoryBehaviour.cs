/*
 * Behaviour whose every method does nothing, for opening the victory view without side effects.
 */
using Assets.Scripts.View.VictoryViewBehaviour;

public class DummyVictoryBehaviour : IVictoryViewBehavior
{
    public void OnClickNext()
    {
    }

    public void PlayCrownSound()
    {
    }

    public void TryToShowRateUsPrompt()
    {
    }

    public void Init()
    {
    }
}
