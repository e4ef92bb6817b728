/*
 * Whenever the object is enabled, shows the saved best score, stones, height and time for the
 * free-mode variant named by LevelMode.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeModeButtonController : MonoBehaviour {
	public Text BestScore;
	public Text BestStoneCount;
	public Text BestHeightCount;
	public Text BestTime;
	public string LevelMode;

	// Use this for initialization
	private void OnEnable () {
		var freeModeData = SaveManager.GetFreeModeData(LevelMode);

		BestScore.text = freeModeData.Score.ToString();
		BestStoneCount.text = freeModeData.Stones.ToString();
		BestHeightCount.text = freeModeData.Height.ToString() + " m.";
		BestTime.text = NiceTime(freeModeData.Time);
	}

	private string NiceTime (float f) {
	    // Minutes are whole sixty-second blocks and seconds are the floored remainder, so 125.3
	    // gives 2 and 5.
	    int minutes = Mathf.FloorToInt(f / 60F);
	    int seconds = Mathf.FloorToInt(f - minutes * 60);
	    float fraction = f * 100 % 100;
	    return string.Format("{0:0}:{1:00}:{2:00}", minutes, seconds, fraction);
	}
}
