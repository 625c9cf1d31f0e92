// Stand-in for Game Center (Apple's leaderboards): uploading a level's rank prints it.
using System.Globalization;
using UnityEngine;

public class GameCenterMgr : MonoSingleton<GameCenterMgr> {
	public void UploadLevelRanks(int level, float time){
		System.Console.WriteLine (string.Format (CultureInfo.InvariantCulture, "[gamecenter] level {0} time {1:0.00}", level, time));
	}
}
