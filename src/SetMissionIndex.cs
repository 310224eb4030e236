/*
 * Stores a public mission index; its Awake method is empty.
 */
using System;
using UnityEngine;
[Serializable]
public class SetMissionIndex : MonoBehaviour
{
    public int missionIndex;

    public virtual void Awake()
    {
    }
}
