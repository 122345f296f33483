/*
 * Checks ConfigInstance's lookups against the shipped configs, its TextReader-based loaders, and
 * how ParseSingleDialogue groups content rows into ask groups or rejects broken ones. The
 * constructor loads the shipped game before every test, since xunit builds a new instance per
 * test, and the tests then read the shared ConfigInstance.Instance.
 */
using System;
using LitJson;
using UnityEngine;
using Xunit;

public class ConfigInstanceTests
{
    public ConfigInstanceTests()
    {
        TestGame.LoadShipped();
    }

    [Fact]
    public void ShippedConfigsAnswerTheQueries()
    {
        ConfigInstance config = ConfigInstance.Instance;
        // Level 1's ask group 1 holds two questions; one level past MainLevelCount gives null
        // rather than throwing.
        DialoguesConfig level1 = config.GetDialogInfoByLevel(1);
        Assert.Equal("level_1", level1.UUID);
        Assert.Equal(2, level1.Content["1"].Question.Count);
        Assert.Null(config.GetDialogInfoByLevel(config.MainLevelCount + 1));

        // For level_1, end 1001 is the good end and 1002 the bad one.
        Assert.True(config.GetEndInfo("level_1", "1001").GoodEnd);
        Assert.False(config.GetEndInfo("level_1", "1002").GoodEnd);

        // Assert.Equal compares sequences, so the keys must come back in this order: 3 then 4.
        Assert.Equal(new[] { "3", "4" }, config.GetAvatarsMapByCondition(AvatarConditionEnum.ADVERTISING).Keys);
        Assert.Equal(new[] { "6" }, config.GetAvatarsMapByCondition(AvatarConditionEnum.ACTIVITY).Keys);
        Assert.Equal("adv_1", config.Advertising["adv_1"].UUID);
        Assert.Equal(FriendConditionEnum.FAVOR, config.GetFriendInfoConfigByUUID("friend_4").Condition.type);
    }

    [Fact]
    public void LevelAvatarIsTheNearestThresholdNotBelowTheLevel()
    {
        ConfigInstance config = ConfigInstance.Instance;
        // Levels 1 and 5 both map to avatar 5 and level 6 maps to none, so the match is the
        // smallest threshold at or above the level, with nothing past the highest.
        Assert.Equal("5", config.GetAvatarConfigByLevel(1).UUID);
        Assert.Equal("5", config.GetAvatarConfigByLevel(5).UUID);
        Assert.Null(config.GetAvatarConfigByLevel(6));
    }

    [Fact]
    public void TextReaderLoadersReadTheShippedFiles()
    {
        ConfigInstance config = ConfigInstance.Instance;
        // Reloading each file through GetTextReader after LoadShipped must give the same values
        // the assertions below expect.
        using (var reader = config.GetTextReader(TestGame.ConfigPath("level.json")))
            config.LoadMainLevelConfig(reader);
        using (var reader = config.GetTextReader(TestGame.ConfigPath("friends.json")))
            config.LoadFriendInfosConfig(reader);
        using (var reader = config.GetTextReader(TestGame.ConfigPath("const.json")))
            config.LoadConstConfig(reader);
        using (var reader = config.GetTextReader(TestGame.ConfigPath("dialogue.json")))
            config.LoadDialogueConfig(reader);

        Assert.Equal(6, config.MainLevelCount);
        Assert.Equal(new[] { "friend_1_1", "friend_1_2" }, config.GetFriendInfoConfigByUUID("friend_1").Dialogues);
        Assert.Equal(new[] { 5, 10 }, Const.FAVOR_ADDS);
        Assert.Equal(1, Const.CHAT_WAIT_TIME);
        Assert.Equal("ADV|adv_1", config.GetDialogInfoByLevel(2).Content["2"].Question[0].AskStr);
    }

    /// <summary>
    /// Wraps the given rows in a minimal dialogue with an empty End list, so row sets can be fed
    /// straight to ParseSingleDialogue.
    /// </summary>
    static DialoguesConfig Parse(string content)
    {
        return ConfigInstance.Instance.ParseSingleDialogue(JsonMapper.ToObject(
            "{\"UUID\":\"t\",\"MyName\":\"我\",\"TargetName\":\"她\",\"Title\":\"t\",\"IsSingle\":false,\"End\":[],\"Content\":[" + content + "]}"));
    }

    [Fact]
    public void ContentRowsGroupByAskIdUntilTheirAnswers()
    {
        // The three AskId 1 rows form one group of three questions that closes with the answered
        // row; the trailing AskId 3 row has no answer and adds no group, leaving keys 1 and 2.
        DialoguesConfig d = Parse("{\"AskId\":\"1\",\"AskStr\":\"a\"},{\"AskId\":\"1\",\"AskStr\":\"b\"}," +
            "{\"AskId\":\"1\",\"AskStr\":\"c\",\"Answer1\":\"x\",\"Answer1To\":\"2\"}," +
            "{\"AskId\":\"2\",\"AskStr\":\"d\",\"Answer1\":\"y\",\"Answer1To\":\"1001\",\"Answer2\":\"z\",\"Answer2To\":\"1002\"}," +
            "{\"AskId\":\"3\",\"AskStr\":\"open\"}");
        Assert.Equal(new[] { "1", "2" }, d.Content.Keys);
        Assert.Equal(3, d.Content["1"].Question.Count);
        // A missing AskName reads as an empty string, and so does a missing AnswerAvatar.
        Assert.Equal("", d.Content["1"].Question[0].AskName);
        Assert.Equal("1002", d.Content["2"].Answer[1].To);
        Assert.Equal("", d.AnswerAvatar);
    }

    [Fact]
    public void BrokenContentIsReported()
    {
        // Cleared so that Contains sees only the messages logged by this test.
        Debug.Logs.Clear();
        // A question after an answered row with the same AskId makes Content null and logs an
        // error; a change of AskId before any answer does the same with another message.
        Assert.Null(Parse("{\"AskId\":\"1\",\"Answer1\":\"x\",\"Answer1To\":\"1001\"},{\"AskId\":\"1\",\"AskStr\":\"again\"}").Content);
        Assert.Contains("对话解析错误!!! 上一句问句已有答案，但这次的AskId与上一句相同", Debug.Logs);

        Assert.Null(Parse("{\"AskId\":\"1\",\"AskStr\":\"a\"},{\"AskId\":\"2\",\"AskStr\":\"b\"}").Content);
        Assert.Contains("对话解析错误!!! 问句提问id与上一句不一致!", Debug.Logs);

        // Answer1 without Answer1To throws rather than logging, and the message names the missing
        // key.
        Exception e = Assert.Throws<Exception>(() => Parse("{\"AskId\":\"1\",\"Answer1\":\"x\"}"));
        Assert.Contains("Answer1To", e.Message);
    }
}
