using System;
using UnityEngine;

/// <summary>
/// One level of an ambient's order file. A hidden level is reached only through its portal and
/// is skipped in normal progression.
/// </summary>
[Serializable]
public class AmbientSceneData
{
    public string name;
    [SerializeField] private bool hidden;

    public bool IsHidden()
    {
        return hidden;
    }
}
