/*
 * Fills a level button with the saved best score, stones, height and time for LevelNumber whenever
 * it is enabled. It then shows the lock and disables the button unless the level is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButtonController : MonoBehaviour {
	public Text BestScore;
	public Text BestStoneCount;
	public Text BestHeightCount;
	public Text BestTime;
	public int LevelNumber;
	public Transform Lock;
	public Transform LevelButton;

	private void OnEnable () {
		var levelData = SaveManager.GetLevelData(LevelNumber);

		BestScore.text = levelData.Score.ToString();
		BestStoneCount.text = levelData.Stones.ToString();
		BestHeightCount.text = levelData.Height.ToString() + " m.";
		BestTime.text = NiceTime(levelData.Time);
		CheckIfLocked();
	}

	/// <summary>
	/// Floors minutes, leftover seconds and hundredths separately. For example, 125.3 gives
	/// "2:05:30".
	/// </summary>
	private string NiceTime (float f) {
	    int minutes = Mathf.FloorToInt(f / 60F);
	    int seconds = Mathf.FloorToInt(f - minutes * 60);
	    int fraction = Mathf.FloorToInt(f * 100 % 100);
	    return string.Format("{0:0}:{1:00}:{2:00}", minutes, seconds, fraction);
	}

	private void CheckIfLocked() {
		var previousLevelData = SaveManager.GetLevelData(LevelNumber-1);
		// Level 1 is always open. Any later level opens only once the previous level has a saved
		// score above zero.
		if (previousLevelData.Score > 0 || LevelNumber == 1) {			
			Lock.gameObject.SetActive(false);
			LevelButton.GetComponent<Button>().interactable = true;
		} else {
			Lock.gameObject.SetActive(true);
			LevelButton.GetComponent<Button>().interactable = false;
		}
	}
}
