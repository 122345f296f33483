/*
 * Plain data holder for a level's index, unlocked flag and current-level flag; the empty
 * constructor leaves them at 0 and false.
 */
using UnityEngine;

public class Level {
    public int levelIndex;
    public bool unLock;
    public bool isCurrentLevel;

    public Level() {
    }
}
