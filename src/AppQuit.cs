using UnityEngine;
using Assets.Common.Scripts;

public class AppQuit : MonoBehaviour {


	private UnityJavaBridge _unityJavaBridgeScript;

	// Use this for initialization
	void Start () {
		_unityJavaBridgeScript = GetUnityJavaBridge();
	}
	
	// Update is called once per frame
	void Update () {
        // Retries each frame until the bridge object exists.
        if (_unityJavaBridgeScript == null)
            _unityJavaBridgeScript = GetUnityJavaBridge();
	}

	public void Quit()
	{
		if (_unityJavaBridgeScript != null)
			_unityJavaBridgeScript.QuitGame();
	}


	/// <summary>
	/// Finds the bridge by name; null while that object is absent.
	/// </summary>
	private UnityJavaBridge GetUnityJavaBridge()
	{
		GameObject unityJavaBridge = GameObject.Find("UnityJavaBridge");
		return unityJavaBridge == null ? null : unityJavaBridge.GetComponent<UnityJavaBridge>();
	}
}
