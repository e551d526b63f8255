/*
 * A serializable pair that links a scene object to a Stats value, so it can be set as a field in
 * the inspector.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

[System.Serializable]
public class VictoryColumnElement
{
    public GameObject element;
    public Stats stat;
}
