/*
 * Builds the runtime friend list from the configured friend infos, one Friend per entry. A friend
 * counts as unlocked when the player has a relation for its UUID, and FriendIndex is its list
 * position. Favor values are then copied from those relations. ReadFriendData appends without
 * clearing, so calling it twice duplicates every friend.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendManager
{
    public int totalFriends;
    public List<Friend> friends = new List<Friend>();
    public void ReadFriendData()
    {
        totalFriends = ConfigInstance.Instance.FriendInfos.Count;
        foreach (var item in ConfigInstance.Instance.FriendInfos) //读取头像基本信息
        {
            var friend = new Friend();
            friend.UUID = item.Key;
            friend.NickName = item.Value.NickName;
            friend.Source = item.Value.Source;
            friend.Condition = item.Value.Condition;
            friend.Visible = item.Value.Visible;
            friend.Unlocked = GameManager.Instance.player.relations.ContainsKey(friend.UUID);
            friends.Add(friend);
        }
        for (int i = 0; i < friends.Count; i++)
        {
            friends[i].FriendIndex = i;
        }
        UpdateFriendFavorData();
    }
    public void UpdateFriendFavorData()
    {
        // For each relation, every friend with the same UUID receives its favor value; friends
        // without a relation keep their current value.
        foreach (var item in GameManager.Instance.player.relations)
            foreach (var f in friends)
            {
                if (f.UUID == item.Key)
                {
                    f.FavorValue = item.Value.FavorValue;
                }
            }
    }
    /// <summary>
    /// Finds the smallest Visible above MainLevel, ties keeping the first. With MainLevel 3 and
    /// Visible values 2, 5, 4, the result is 4 at index 2. If none qualifies, minVisible becomes 0
    /// and index stays totalLevelNum - 1.
    /// </summary>
    public void GetNextFriendVisible(out int minVisible, out int index)
    {
       
        minVisible = LevelController.totalLevelNum;
        index = LevelController.totalLevelNum - 1;
        if (friends == null)
        {
            if (minVisible == LevelController.totalLevelNum)
            {
                minVisible = 0;
            }
            return;
        }
        for (int i = 0; i < friends.Count; ++i)
        {
            if (friends[i].Visible > GameManager.Instance.player.MainLevel && friends[i].Visible - minVisible < 0  )
            {
                minVisible = friends[i].Visible;
                index = i;
            }
        }
        if (minVisible == LevelController.totalLevelNum)
        {
            minVisible = 0;
        }
    }
}
