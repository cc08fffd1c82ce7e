namespace View.Challenge
{
    /// <summary>
    /// Base of the popups that explain a challenge's rules; each fills its rows in InitContent
    /// and closes with its OK, close or background button.
    /// </summary>
    public abstract class AbstractChallengeRulesView : AbstractAnimatedView
    {
    }
}
