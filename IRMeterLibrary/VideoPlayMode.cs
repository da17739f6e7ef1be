/*
 * None is 0 and Player through UpFrame are 1 to 5; each upper-case name reuses one of those
 * values, so both names compare equal.
 */
namespace IRMeterLibrary
{
    /// <summary>
    /// 视频播放状态（大写名称为同值的别名）
    /// </summary>
    public enum VideoPlayMode
    {
        None,
        Player,
        Pause,
        Stop,
        NextFrame,
        UpFrame,
        PLAY = Player,
        PAUSE = Pause,
        STOP = Stop,
        NEXTFRAME = NextFrame,
        PREVIOUSFRAME = UpFrame
    }
}
