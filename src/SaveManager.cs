/*
 * Stores best results for levels, free modes and challenges in PlayerPrefs, with one key per field
 * built from a prefix, an identifier and the field name. Each Save method reads the stored record
 * first and overwrites a field only when the new value beats it. It then sends the run's score to
 * the PlayFab leaderboard named by the prefix and identifier. The Get methods read the same keys
 * back, and a missing key reads as 0. The serializable classes below carry these records and
 * leaderboard rows.
 */
using UnityEngine;
using System;

public class SaveManager : MonoBehaviour 
{
	public static void SaveLevelData(LevelData levelData)
	{
		// The previous bests are read before anything is written, so each comparison uses the
		// stored values. On a first save every stored field reads 0, so any positive value is
		// written.
		LevelData last_data = GetLevelData(levelData.LevelNumber);

		// Keys combine the prefix, the level number and the field: level 3 uses "Level3Number",
		// "Level3Score" and so on.
		PlayerPrefs.SetInt("Level" + levelData.LevelNumber + "Number", levelData.LevelNumber);
		if (levelData.Score > last_data.Score)
		{
			PlayerPrefs.SetInt("Level" + levelData.LevelNumber + "Score", levelData.Score);
		}
		if (levelData.Stones > last_data.Stones)
		{
			PlayerPrefs.SetInt("Level" + levelData.LevelNumber + "Stones", levelData.Stones);
		}
		if (levelData.Height > last_data.Height)
		{
			PlayerPrefs.SetInt("Level" + levelData.LevelNumber + "Height", levelData.Height);
		}

		// A time-attack level keeps the larger time, for example stored 40 against new 55 stores
		// 55. Otherwise, because && binds tighter than ||, a time is written when none is stored
		// yet (0) or when a normal level is faster: stored 30 against new 25 stores 25.
		if (levelData.isTimeAttackLevel == 1 && levelData.Time > last_data.Time)
		{
			PlayerPrefs.SetFloat("Level" + levelData.LevelNumber + "Time", levelData.Time);
		}
		else if (last_data.Time == 0 || levelData.isTimeAttackLevel == 0 && levelData.Time < last_data.Time) 
		{
			PlayerPrefs.SetFloat("Level" + levelData.LevelNumber + "Time", levelData.Time);
		}

		// The local bests are already written at this point, so an exception from PlayFab or a
		// null PlayFabManager.instance is only logged.
		try
		{
			// The score from this run is sent, not the stored best.
			PlayFabManager.instance.UpdatePlayerLeaderboard("Level" + levelData.LevelNumber, levelData.Score);
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
		}
	}

	public static LevelData GetLevelData(int levelNumber)
	{
		LevelData levelData = new LevelData();

		levelData.LevelNumber = PlayerPrefs.GetInt("Level" + levelNumber + "Number", 0);
		levelData.Score = PlayerPrefs.GetInt("Level" + levelNumber + "Score", 0);
		levelData.Stones = PlayerPrefs.GetInt("Level" + levelNumber + "Stones", 0);
		levelData.Height = PlayerPrefs.GetInt("Level" + levelNumber + "Height", 0);
		levelData.Time = PlayerPrefs.GetFloat("Level" + levelNumber + "Time", 0);
		// The "TimeAttack" key is only read here. SaveLevelData never writes it, so it stays 0
		// unless something else sets it.
		levelData.isTimeAttackLevel = PlayerPrefs.GetInt("Level" + levelNumber + "TimeAttack", 0);

		return levelData;
	}

	public static void SaveFreeModeData(FreeModeData freeModeData)
	{
		FreeModeData last_data = GetFreeModeData(freeModeData.LevelMode);

		// The mode string becomes part of every key, for example "FreeModeEasyScore".
		PlayerPrefs.SetString("FreeMode" + freeModeData.LevelMode + "Mode", freeModeData.LevelMode);
		if (freeModeData.Score > last_data.Score)
		{
			PlayerPrefs.SetInt("FreeMode" + freeModeData.LevelMode + "Score", freeModeData.Score);
		}
		if (freeModeData.Stones > last_data.Stones)
		{
			PlayerPrefs.SetInt("FreeMode" + freeModeData.LevelMode + "Stones", freeModeData.Stones);
		}
		if (freeModeData.Height > last_data.Height)
		{
			PlayerPrefs.SetInt("FreeMode" + freeModeData.LevelMode + "Height", freeModeData.Height);
		}
		// In free mode a longer time counts as better.
		if (freeModeData.Time > last_data.Time)
		{
			PlayerPrefs.SetFloat("FreeMode" + freeModeData.LevelMode + "Time", freeModeData.Time);
		}

		try
		{
			PlayFabManager.instance.UpdatePlayerLeaderboard("FreeMode" + freeModeData.LevelMode, freeModeData.Score);
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
		}
	}

	public static FreeModeData GetFreeModeData(string levelMode)
	{
		FreeModeData freeModeData = new FreeModeData();

		// If the mode was never saved, the record reports "Easy" whatever levelMode was asked for.
		freeModeData.LevelMode = PlayerPrefs.GetString("FreeMode" + levelMode + "Mode", "Easy");
		freeModeData.Score = PlayerPrefs.GetInt("FreeMode" + levelMode + "Score", 0);
		freeModeData.Stones = PlayerPrefs.GetInt("FreeMode" + levelMode + "Stones", 0);
		freeModeData.Height = PlayerPrefs.GetInt("FreeMode" + levelMode + "Height", 0);
		freeModeData.Time = PlayerPrefs.GetFloat("FreeMode" + levelMode + "Time", 0);

		return freeModeData;
	}

	public static void SaveChallengeData(ChallengeData challengeData)
	{
		ChallengeData last_data = GetChallengeData(challengeData.ChallengeNumber);

		PlayerPrefs.SetInt("Challenge" + challengeData.ChallengeNumber + "Number", challengeData.ChallengeNumber);
		if (challengeData.Score > last_data.Score)
		{
			PlayerPrefs.SetInt("Challenge" + challengeData.ChallengeNumber + "Score", challengeData.Score);
		}
		if (challengeData.Stones > last_data.Stones)
		{
			PlayerPrefs.SetInt("Challenge" + challengeData.ChallengeNumber + "Stones", challengeData.Stones);
		}
		if (challengeData.Height > last_data.Height)
		{
			PlayerPrefs.SetInt("Challenge" + challengeData.ChallengeNumber + "Height", challengeData.Height);
		}

		// For challenges a lower time is better, and a stored 0 means no time has been recorded
		// yet, so the first finish is always stored.
		if (last_data.Time == 0 || challengeData.Time < last_data.Time) 
		{
			PlayerPrefs.SetFloat("Challenge" + challengeData.ChallengeNumber + "Time", challengeData.Time);
		}

		try
		{
			PlayFabManager.instance.UpdatePlayerLeaderboard("Challenge" + challengeData.ChallengeNumber, challengeData.Score);
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
		}
	}

	public static ChallengeData GetChallengeData(int challengeNumber)
	{
		ChallengeData challengeData = new ChallengeData();

		challengeData.ChallengeNumber = PlayerPrefs.GetInt("Challenge" + challengeNumber + "Number", 0);
		challengeData.Score = PlayerPrefs.GetInt("Challenge" + challengeNumber + "Score", 0);
		challengeData.Stones = PlayerPrefs.GetInt("Challenge" + challengeNumber + "Stones", 0);
		challengeData.Height = PlayerPrefs.GetInt("Challenge" + challengeNumber + "Height", 0);
		challengeData.Time = PlayerPrefs.GetFloat("Challenge" + challengeNumber + "Time", 0);

		return challengeData;
	}
}

/// <summary>
/// A level record. isTimeAttackLevel is stored as 0 or 1 and decides which way SaveLevelData
/// compares times.
/// </summary>
[System.Serializable]
public class LevelData
{
	public int LevelNumber;
	public int Score;
	public float Time;
	public int Stones;
	public int Height;
	public int isTimeAttackLevel;
}

[System.Serializable]
public class FreeModeData
{
	public string LevelMode;
	public int Score;
	public float Time;
	public int Stones;
	public int Height;
}

/// <summary>
/// One leaderboard row. Position is already a rank that starts at 1.
/// </summary>
[System.Serializable]
public class PlayerData
{
	public string PlayerID;
	public string Name;
	public string ImageUrl;
	public int Position;
	public int Score;
}

[System.Serializable]
public class ChallengeData
{
	public int ChallengeNumber;
	public int Score;
	public float Time;
	public int Stones;
	public int Height;
}
