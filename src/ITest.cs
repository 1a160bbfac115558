/*
 * Moves by a direction vector and reports the current position.
 */
using UnityEngine;

public interface ITest
{
    void Move(Vector2 dir);

    Vector2 GetPosition();
}
