// Stand-in for LeanTween (global namespace): src starts no LeanTween tween, so there is never one to cancel.
public static class LeanTween
{
    public static void cancelAll(bool callComplete) { }
}
