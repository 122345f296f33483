/// <summary>
/// 渠道号，广告和统计都用它
/// </summary>
public class EgretGameChannel
{
    public static int ChannelId = 5;
}
