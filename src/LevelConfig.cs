/// <summary>
/// 关卡配置
/// </summary>
public class LevelConfig
{
    public string UUID;
    public int Level;
    /// <summary>
    /// Must match a dialogue UUID, or GetDialogInfoByLevel throws.
    /// </summary>
    public string DialogId;
}
