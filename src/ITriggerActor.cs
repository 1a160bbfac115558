/*
 * A single parameterless hook for a trigger action.
 */
using UnityEngine;

public interface ITriggerActor
{
    void OnTriggerAction();
}
