/*
 * Serializable record pairing a favor value with an int dialogue field.
 */
using System;

[Serializable]
public class Relation
{
    //好感数值
    public int FavorValue;
    //对话归属
    public int Dialogue;
}
