/*
 * Jitters localPosition by stepping toward random offsets for a set total time. Each step lasts
 * shakeHertz seconds and picks a new offset within ±distance/2 on x and y. The first step starts
 * from the current position, but later steps and the final reset are measured from the local
 * origin.
 */
using UnityEngine;

public class GameObjectShakeBehaviour : MonoBehaviour
{
    float initialShakeTime;
    PotaTween shakeTween;
    float shakeHertz = 0.01f;
    float shakeTime = 2f;
    float shakeDistance = 0.12f;

    Vector2 shakeDirection;
    Vector2 initialPosition;
    Vector2 targetPosition;
    float currentShakeTime;
    Vector2 currentShakeInitialPosition;
    bool shaking;

    public void Shake(float time = 2f, float distance = 0.12f, float hertz = 0.01f)
    {
        shakeHertz = hertz;
        shakeDistance = distance;
        shakeTime = time;
        shakeDirection = GetRandomShakeDirection();
        initialPosition = Vector2.zero;
        currentShakeTime = 0;
        currentShakeInitialPosition = transform.localPosition;
        targetPosition = (Vector2)transform.localPosition + shakeDirection;
        initialShakeTime = Time.time;
        shaking = true;
    }

    void Update()
    {
        if (shaking)
        {
            currentShakeTime += Time.deltaTime;

            // Lerp clamps t at 1. With the default 0.01 s step and frames longer than that, each
            // frame reaches its target and picks a new one.
            transform.localPosition = Vector3.Lerp(currentShakeInitialPosition, targetPosition, currentShakeTime / shakeHertz);

            if (currentShakeTime > shakeHertz)
            {
                currentShakeTime = 0;

                float currentTime = Time.time - initialShakeTime;

                if (currentTime < shakeTime)
                {
                    currentShakeInitialPosition = Vector2.zero;
                    shakeDirection = GetRandomShakeDirection();
                    targetPosition = initialPosition + shakeDirection;
                }
                else
                {
                    // Ends at local (0,0), not at the position held before Shake.
                    transform.localPosition = Vector2.zero;
                    shaking = false;
                }
            }


        }
    }

    Vector3 GetRandomShakeDirection()
    {
        // Random.value lies in [0,1], so the default distance 0.12 gives offsets between -0.06 and
        // 0.06.
        float randomX = Random.value * shakeDistance - (shakeDistance / 2);
        float randomY = Random.value * shakeDistance - (shakeDistance / 2);
        Vector3 direction = new Vector3(randomX, randomY, 0);

        return direction;
    }
}
