/*
 * Restarts the bowling game. RestartGame clears the init message's data, sets creator to 1 and
 * turn to UnityJavaBridge.TAG_TURN_MY_TURN, then calls GameEngine.Instance.Restart.
 */
using UnityEngine;
using Assets.Bowling.Scripts;
using Assets.Common.Scripts;

public class PlayAgainBowling : MonoBehaviour {

	private UnityJavaBridge _unityJavaBridgeScript;


	// Use this for initialization
	void Start () {
		// The object named "UnityJavaBridge" must exist at Start, or this throws.
		_unityJavaBridgeScript = GameObject.Find("UnityJavaBridge").GetComponent<UnityJavaBridge>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void RestartGame()
	{
		_unityJavaBridgeScript.initMessage.data = null;
		_unityJavaBridgeScript.initMessage.creator = 1;
		_unityJavaBridgeScript.initMessage.turn = UnityJavaBridge.TAG_TURN_MY_TURN;
		GameEngine.Instance.Restart();
	}
}
