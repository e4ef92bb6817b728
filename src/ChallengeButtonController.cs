/*
 * Fills a challenge button with the saved best score, stones, height and time for ChallengeNumber
 * each time the button is enabled. It then locks or unlocks the button based on the previous
 * challenge's saved record.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeButtonController : MonoBehaviour {
	public Text BestScore;
	public Text BestStoneCount;
	public Text BestHeightCount;
	public Text BestTime;
	public int ChallengeNumber;
	public Transform Lock;
	public Transform LevelButton;

	private void OnEnable () {
		var challengeData = SaveManager.GetChallengeData(ChallengeNumber);

		BestScore.text = challengeData.Score.ToString();
		BestStoneCount.text = challengeData.Stones.ToString();
		BestHeightCount.text = challengeData.Height.ToString() + " m.";
		BestTime.text = NiceTime(challengeData.Time);
		CheckIfLocked();
	}

	/// <summary>
	/// Formats seconds as minutes:seconds:hundredths, flooring each part. For example, 75.456 gives
	/// 1, 15 and 45, shown as "1:15:45".
	/// </summary>
	private string NiceTime (float f) {
	    int minutes = Mathf.FloorToInt(f / 60F);
	    int seconds = Mathf.FloorToInt(f - minutes * 60);
	    int fraction = Mathf.FloorToInt(f * 100 % 100);
	    return string.Format("{0:0}:{1:00}:{2:00}", minutes, seconds, fraction);
	}

	private void CheckIfLocked() {
		var previousLevelData = SaveManager.GetChallengeData(ChallengeNumber-1);
		// Challenge 1 is always open. Any other challenge opens once the previous challenge has a
		// saved score above zero.
		if (previousLevelData.Score > 0 || ChallengeNumber == 1) {
			Lock.gameObject.SetActive(false);
			LevelButton.GetComponent<Button>().interactable = true;
		} else {
			Lock.gameObject.SetActive(true);
			LevelButton.GetComponent<Button>().interactable = false;
		}
	}
}
