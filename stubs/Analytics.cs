// Stand-in for the analytics service: it takes the game's level messages and logs one line each.
using UnityEngine;

public class Analytics : MonoBehaviour
{
	void analyticLevelStart(string level) => Debug.Log("Analytics: level start " + level);
	void analyticLevelDone(string level) => Debug.Log("Analytics: level done " + level);
}
