/*
 * Lazily loads two prefabs from Resources on first access and keeps them in static fields; a null
 * result is not kept, so a missing asset is looked up again on every read.
 */
using UnityEngine;

public class GameObjectsCache
{
    static GameObject INTRO_LUCIOS_PARTICLE;

    static GameObject LUCIUS_PENDANT;

    public static GameObject INTRO_LUCIOS_FX
    {
        get
        {
            if (INTRO_LUCIOS_PARTICLE == null)
            {
                INTRO_LUCIOS_PARTICLE = Resources.Load<GameObject>("ScriptableObjects/LuciosStartParticle_2");
            }
            return INTRO_LUCIOS_PARTICLE;
        }
    }

    public static GameObject PENDANT
    {
        get
        {
            if (LUCIUS_PENDANT == null)
            {
                LUCIUS_PENDANT = Resources.Load<GameObject>("Pendant");
            }
            return LUCIUS_PENDANT;
        }
    }
}
