// 공용 상수
// shared constants: the loop flag of Spine's SetAnimation(track, name, loop)
public static class MetaData
{
    /// <summary>
    /// Named so each SetAnimation call shows its loop intent.
    /// </summary>
    public const bool trueLoop = true;
    public const bool falseLoop = false;
}
