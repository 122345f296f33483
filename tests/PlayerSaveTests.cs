/*
 * Checks that a player round-trips through the save. ClearSave removes it, LoadOrCreatePlayer
 * makes a new player or takes the saved one, and SetPlayerSignIn and SaveGame write. LoadSave
 * reads a separate copy to compare.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class PlayerSaveTests
{
    [Fact]
    public void NewPlayerIsSavedLoadedBackAndCleared()
    {
        GameManager gm = GameManager.Instance;
        gm.ClearSave();
        gm.LoadOrCreatePlayer();
        Assert.Equal(0, gm.player.MainLevel);
        // A new player starts at level 0 with only avatar "0" and a MinValue sign date.
        Assert.Equal(new List<string> { "0" }, gm.player.Avatars);

        // 新玩家可以签到
        Assert.Equal(DateTime.MinValue, DateTime.Parse(gm.player.signData));
        gm.player.relations.Add("friend_1", new Relation { FavorValue = 5, Dialogue = 1 });
        gm.player.Charm = 120;
        gm.SetPlayerSignIn(1, DateTime.Today.ToString());

        // Charm and the relation set before SetPlayerSignIn appear in the loaded copy, so the
        // whole player is written.
        Player loaded = gm.LoadSave();
        Assert.Equal(1, loaded.signNum);
        Assert.Equal(DateTime.Today, DateTime.Parse(loaded.signData));
        Assert.Equal(120, loaded.Charm);
        Assert.Equal(5, loaded.relations["friend_1"].FavorValue);
        Assert.Equal(gm.player.currentTime.lastTime, loaded.currentTime.lastTime);

        gm.ClearSave();
        // Once cleared, LoadSave gives null.
        Assert.Null(gm.LoadSave());
    }

    [Fact]
    public void SavedPlayerIsTakenOverNewOne()
    {
        GameManager gm = GameManager.Instance;
        gm.ClearSave();
        gm.LoadOrCreatePlayer();
        gm.player.MainLevel = 3;
        gm.player.boxProgress = 2;
        gm.SaveGame();

        // With no player in memory, LoadOrCreatePlayer must take the save; boxProgress comes back
        // through gm.boxProgress.
        gm.player = null;
        gm.LoadOrCreatePlayer();
        Assert.Equal(3, gm.player.MainLevel);
        Assert.Equal(2, gm.boxProgress);
        gm.ClearSave();
    }
}
