/*
 * A serializable counter that moves lastTime forward only by the whole seconds it adds, so no time
 * is lost or counted twice across calls.
 */
using System;

/// <summary>
/// 存在 Player 里的时间戳，update 时把距上次更新过去的整秒数累加到 deltaSecond
/// </summary>
[Serializable]
public class TimeStamp
{
    public DateTime lastTime;
    public int deltaSecond;

    public TimeStamp(DateTime time)
    {
        lastTime = time;
        deltaSecond = 0;
    }

    public void update(DateTime now)
    {
        // 不足一秒的部分留到下次
        int seconds = (int)(now - lastTime).TotalSeconds;
        deltaSecond += seconds;
        lastTime = lastTime.AddSeconds(seconds);
    }
}
