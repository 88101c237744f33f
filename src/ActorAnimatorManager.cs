/// <summary>
/// アクターのアニメーターで使う値
/// </summary>
public static class ActorAnimatorManager
{
    /// <summary>
    /// アニメーターのEMOTIONの値
    /// </summary>
    public enum EmotionStatus
    {
        NORMAL = 0
    }
}
