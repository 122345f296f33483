/*
 * Holds one dialogue's settings as plain public fields, with no behaviour of its own.
 */
using System.Collections.Generic;

/// <summary>
/// 一段对话的配置，Content 按 AskId，End 按 EndId
/// </summary>
public class DialoguesConfig
{
    public string UUID;
    public string MyName;
    public string TargetName;
    public string Title;
    public string AnswerAvatar;
    public bool IsSingle;
    /// <summary>
    /// Not initialised here, so Content and End stay null until something assigns them.
    /// </summary>
    public Dictionary<string, ContentInfo> Content;
    public Dictionary<string, EndInfo> End;
}
