/*
 * Carries one level's rules as eight integers exposed through the read-write properties Level,
 * MatchNum, MatchTime, Numbot, VelBot, RadiusBot, PercDamageBot and HitPntBot, with no range
 * checks.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GameRule {
    
    private int _level;
    private int _matchNum = 1;
    private int _matchTime = 90;    
    private int _numbot = 3;
    private int _velBot = 5;
    private int _radiusBot = 25;
    private int _percDamageBot = 10;
    private int _hitPntBot = 10;

	/// <summary>
	/// Arguments are stored in order. GameData.getGameRule passes the table's difficulty level as
	/// plevel and its play level as pmatchNum, so pair (2, 3) gives Level 2 and MatchNum 3.
	/// </summary>
	public GameRule (int plevel, int pmatchNum, int pmatchTime, int pnumbot, int pvelBot, int pradiusBot, int ppercDamageBot, int phitPntBot)
	{
	_level = plevel;
	_matchNum = pmatchNum;
        _matchTime = pmatchTime;
        _numbot = pnumbot;
        _velBot = pvelBot;
        _radiusBot = pradiusBot;
        _percDamageBot = ppercDamageBot;
		_hitPntBot = phitPntBot;
	}

		
	public int Level {
		get { return _level; }
		set { _level = value;}
	}

	public int MatchNum {
		get { return _matchNum; }
		set { _matchNum = value;}
	}

	public int MatchTime {
		get { return _matchTime; }
		set { _matchTime = value;}
	}
	
	public int Numbot {
		get { return _numbot; }
		set { _numbot = value;}
	}

	public int VelBot {
		get { return _velBot; }
		set { _velBot = value;}
	}
	
	public int RadiusBot {
		get { return _radiusBot; }
		set { _radiusBot = value;}
	}

	public int PercDamageBot {
		get { return _percDamageBot; }
		set { _percDamageBot = value;}
	}
	
	public int HitPntBot {
		get { return _hitPntBot; }
		set { _hitPntBot = value;}
	}	
}
