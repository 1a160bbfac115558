using System;

/// <summary>
/// An ambient's levels in play order, read from its Resources JSON file.
/// </summary>
[Serializable]
public class AmbientSceneOrderData
{
    public AmbientSceneData[] scenes;
}
