/*
 * Serializable snapshot of a game in progress: moves, time and score, the player's level and X/Z
 * position, each enemy's level, position and active state, and the spawn counter.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class Save {
	public int numberOfMovesSaved;
	public int timeMinutes;
	public int timeSeconds;
	public int scoreSaved;
	public float timer;

	public int playerLevelSaved;
	public float playerPositionX;
	public float playerPositionZ;

	public int enemyLevelArrayValue;
	public List<int> enemyLevels = new List<int>();
	public List<float> enemyPositionX = new List<float>();
	public List<float> enemyPositionZ = new List<float>();
	public List<bool> enemyActive = new List<bool>();

	public int spawnCounter;
}
