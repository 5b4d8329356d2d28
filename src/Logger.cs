/*
 * Each Unity log message is stamped with Time.time and queued, keeping only the five newest, and
 * OnGUI draws them in a 140-pixel strip along the screen bottom.
 */
using System.Collections.Generic;
using UnityEngine;

public class Logger : MonoBehaviour
{
    /// <summary>
    /// Static, so every Logger instance fills and shows the same queue; 6 is only the initial
    /// capacity.
    /// </summary>
    static Queue<string> queue = new Queue<string>(6);

    void OnEnable()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    void OnDisable()
    {
        Application.RegisterLogCallback(null);
    }

    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(0, Screen.height-140, Screen.width, 140));

        foreach(var log in queue)
        {
            GUILayout.Label(log);
        }
        GUILayout.EndArea();
    }

    void HandleLog(string message, string stackTrace, LogType type)
    {
        queue.Enqueue(Time.time + " - " + message);

        // Trims right after enqueue, so the queue never exceeds five.
        if (queue.Count > 5)
        {
            queue.Dequeue();
        }
    }
}
