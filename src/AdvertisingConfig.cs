/// <summary>
/// 对话里 "ADV|UUID" 的广告图片：看广告前是模糊图，看完是清晰图
/// </summary>
public class AdvertisingConfig
{
    public string UUID;
    public string BlurrySource;
    public string ClearSource;
}
