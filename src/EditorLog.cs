/*
 * Static helpers that format a message, a number, or a named variable into one string and write it
 * to the Unity console.
 */
using UnityEngine;

public class EditorLog : MonoBehaviour {

    
    public static void Print(string message)
    {
        Debug.Log(message);
    }

    public static void Print(string message1, float number, string message2 = "")
    {
        Debug.Log(message1 + " " + number.ToString() + " " + message2);
    }

    public static void Print(float variable, string variableName)
    {
        Debug.Log(variableName + ": " + variable.ToString());
    }
}
