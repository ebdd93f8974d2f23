/*
 * Plain holder for one finished match: the win flag, attacker and defender IDs, two JSON payloads,
 * destructions as text, and each side's Elo change. The constructor copies each argument into its
 * field.
 */
using UnityEngine;
using SimpleJSON;

public class GameStoreDatas
{
    public bool Win;
    public int AttackerID;
    public int DefenderID;
    public JSONNode Infos;
    public JSONNode Datas;
    public string Destructions;
    public int OffsetEloAttaquer;
    public int OffsetEloDefender;

    public GameStoreDatas(bool win,int attackerID, int defenderID, JSONNode infos, string destructions, int offsetEloAttaquer, int offsetEloDefender, JSONNode datas)
    {
        Win = win;
        AttackerID = attackerID;
        DefenderID = defenderID;
        Infos = infos;
        Datas = datas;
        Destructions = destructions;
        OffsetEloAttaquer = offsetEloAttaquer;
        OffsetEloDefender = offsetEloDefender;
    }
	
}
