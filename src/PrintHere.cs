/*
 * Logs a line naming message every second, starting one second after Start, until its GameObject
 * is deactivated or destroyed.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Print debug message.
/// </summary>
public class PrintHere : MonoBehaviour
{
    public string message;

    void Start()
    {
        StartCoroutine(SayHello());
    }

    IEnumerator SayHello() 
    {
        while (true) 
        {
            yield return new WaitForSeconds(1);
            Debug.Log("living in " + message + " tutorial prefab!");
        }
    }
}
