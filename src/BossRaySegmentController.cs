/*
 * Draws a boss laser as a chain of segments that share one LineRenderer. Each segment casts to
 * find its endpoint, then grows the line's last point toward it at a set speed. When it arrives it
 * either spawns a reflected segment or shows the final-hit particle. Calling Update on the head
 * segment updates the whole chain, since each segment updates its successor first. Hide starts a
 * retraction that trims the line from its start, one segment after another. Player and Boss hit
 * callbacks are copied down the chain as each reflection is created.
 */
using System.Linq;
using TetragonConstants;
using UnityEngine;

public class BossRaySegmentController
{
    public delegate void PlayerDied();

    public delegate void OnBossHit();

    public event PlayerDied playerDied;

    public event OnBossHit onBossHit;

    BossRaySegmentController nextRaySegmentController; 

    LineRenderer rayLineRenderer;

    ParticleSystem onReflectedHitParticle;
    ParticleSystem onFinalHitParticle;

    Vector2 reflectDirection, sourceDirection;
    Vector2 source, destiny;
    RaycastHit2D hit;
    /// <summary>
    /// Distance to pull the endpoint back along the ray, so the tip stops just short of the surface
    /// it hit.
    /// </summary>
    readonly float threshold = 0.1f;

    /// <summary>
    /// Set after a Player or Boss hit. It ends reflections from this segment and skips any later
    /// hit checks.
    /// </summary>
    bool stopPropagating;
    /// <summary>
    /// These flags choose which end of the line Update moves: the last point while growing, the
    /// first point while retracting.
    /// </summary>
    bool showing = false;
    bool hidding = false;
    Vector2 movementDirectionNormalized;

    int bounceCount;
    int maxBounce = 5;
    float speed = 30f;

    BossVisualEffects visualEffects;
    /// <summary>
    /// Only the origin overload of Init sets this. It makes hit checks use the tower mask;
    /// reflected segments use the boss mask.
    /// </summary>
    bool firstRay;

    /// <summary>
    /// Starts the chain by casting along the firing direction against the tower mask. The line is
    /// reset to two points, both at origin, so the ray begins at zero length and grows in Update.
    /// </summary>
    public void Init(BossVisualEffects effects, Vector2 origin, Vector2 direction, int maxBounceCount, float raySpeed)
    {
        firstRay        = true;
        maxBounce       = maxBounceCount;
        speed           = raySpeed;

        visualEffects       = effects;
        source              = origin;
        sourceDirection     = direction;
        reflectDirection    = direction;

        rayLineRenderer     = effects.firingUltimateLaserRayLine;
        onFinalHitParticle  = effects.onUltimateHitParticle;

        CastSourceRay();
        movementDirectionNormalized = (destiny - source).normalized;

        rayLineRenderer.positionCount = 2;
        rayLineRenderer.SetPositions(new Vector3[] { source, source });

        showing = true;

    }

    /// <summary>
    /// Continues from the previous hit, starting at the line's current last point. The incoming
    /// vector is reflected about the hit normal as r = d - 2(d·n)n. For example, d (1,0) against
    /// normal (-1,0) gives (1,0) - 2·(-1)·(-1,0) = (-1,0).
    /// </summary>
    public void Init(BossVisualEffects effects, RaycastHit2D previous, Vector2 previousVector, int bouceCount, int maxBounceCount, float raySpeed)
    {
        maxBounce           = maxBounceCount;
        speed               = raySpeed;

        visualEffects       = effects;
        rayLineRenderer     = effects.firingUltimateLaserRayLine;
        onFinalHitParticle  = effects.onUltimateHitParticle;

        bounceCount         = bouceCount + 1;

        source              = rayLineRenderer.GetPosition(rayLineRenderer.positionCount - 1);
        reflectDirection    = previousVector - 2 * Vector2.Dot(previousVector, previous.normal) * previous.normal;
        sourceDirection     = previousVector;


        CastReflectedRay();
        movementDirectionNormalized = (destiny - source).normalized;

        // Appends one point at source. This segment animates only that new point, and earlier
        // points keep their drawn positions.
        rayLineRenderer.positionCount++;
        Vector3[] points = new Vector3[rayLineRenderer.positionCount];
        rayLineRenderer.GetPositions(points);
        points[points.Length - 1] = source;
        rayLineRenderer.SetPositions(points);

        showing = true;
    }

    /// <summary>
    /// Subscribers are copied as they stand at this moment, so listeners added to this segment
    /// later never reach the new one.
    /// </summary>
    public BossRaySegmentController CreateReflection()
    {

        nextRaySegmentController = new BossRaySegmentController();
        nextRaySegmentController.Init(visualEffects, hit, reflectDirection, bounceCount, maxBounce, speed);
        nextRaySegmentController.playerDied += this.playerDied;
        nextRaySegmentController.onBossHit  += this.onBossHit;

        return nextRaySegmentController;
    }

    void CastReflectedRay()
    {

        hit = Physics2D.Raycast(source, reflectDirection, 30, Layers.GetBossMask());
        Vector2 normalizedReflectDirection = reflectDirection.normalized;
        // Also shifts the stored hit point by the same offset. For a normalized direction (0.6,
        // 0.8) and threshold 0.1, the point moves back by (0.06, 0.08).
        destiny = (hit.point -= new Vector2(normalizedReflectDirection.x * threshold, normalizedReflectDirection.y * threshold));
    }

    void CastSourceRay()
    {
        hit = Physics2D.Raycast(source, sourceDirection, 30, Layers.GetTowerMask());
        Vector2 normalizedReflectDirection = sourceDirection.normalized;
        destiny = (hit.point - new Vector2(normalizedReflectDirection.x * threshold, normalizedReflectDirection.y * threshold));
    }

    public void Update()
    {
        if(nextRaySegmentController != null)
        {
            nextRaySegmentController.Update();
        }

        if (showing)
        {
            Vector2 newPosition = rayLineRenderer.GetPosition(rayLineRenderer.positionCount - 1);
            // The tip moves speed units per second; at speed 30, a 0.02 s frame moves it 0.6
            // units.
            newPosition += movementDirectionNormalized * Time.deltaTime * speed;

            rayLineRenderer.SetPosition(rayLineRenderer.positionCount - 1, newPosition);

            CheckTargetHit();

            // Tests overshoot by distance from source. Once the tip is past destiny it is clamped
            // there and growth ends.
            if (Vector2.Distance(source, newPosition) > Vector2.Distance(source, destiny))
            {
                rayLineRenderer.SetPosition(rayLineRenderer.positionCount - 1, destiny);

                showing = false;

                // bounceCount is 0 for the first segment and one more for each reflection. With
                // maxBounce 5, segments 0 to 4 reflect and segment 5 ends the chain, so there are
                // six segments at most.
                if (maxBounce > bounceCount && !stopPropagating)
                {
                    CreateReflection();

                    onReflectedHitParticle = visualEffects.onUltimateReflectedParticlePool.GetParticleSystem();
                    onReflectedHitParticle.transform.position = destiny;
                    onReflectedHitParticle.gameObject.SetActive(true);

                    AudioManager.Instance.PlaySoundEffect(FMODEventsPath.eventPaths[SoundEffectName.BOSS_ULTRALASER_REFLECT], true);

                }
                else
                {
                    onFinalHitParticle.transform.position = destiny;
                    onFinalHitParticle.gameObject.SetActive(true);

                    AudioManager.Instance.PlaySoundEffect(FMODEventsPath.eventPaths[SoundEffectName.BOSS_LASER_HITWALL], true);
                }

                return;
            }
        }

        if (hidding)
        {
            // Retraction moves the first point along this segment's direction. Once that point
            // passes destiny it is dropped and the next segment begins retracting.
            Vector2 newPosition = rayLineRenderer.GetPosition(0);
            newPosition += movementDirectionNormalized * Time.deltaTime * speed;

            rayLineRenderer.SetPosition(0, newPosition);

            if (Vector2.Distance(source, newPosition) > Vector2.Distance(source, destiny))
            {
                Vector3[] oldPoints = new Vector3[rayLineRenderer.positionCount];
                rayLineRenderer.GetPositions(oldPoints);
                rayLineRenderer.SetPositions(oldPoints.Skip(1).ToArray());

                hidding = false;

                if (nextRaySegmentController != null)
                {
                    // The next segment retracts only after this one is gone, so the ray vanishes
                    // from its origin forward.
                    nextRaySegmentController.Hide();
                    onReflectedHitParticle.transform.position = destiny;
                    onReflectedHitParticle.gameObject.SetActive(false);
                    return;
                }
                else
                {
                    onFinalHitParticle.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// A player or boss hit stops further reflections after this segment; the callbacks fire once,
    /// not again on later frames while the ray grows.
    /// </summary>
    public void CheckTargetHit()
    {
        if (stopPropagating)
        {
            return;
        }

        // Each segment checks the same mask it used when casting its own endpoint.
        int mask = Layers.GetTowerMask();

        if (!firstRay)
        {
            mask = Layers.GetBossMask();
        }

        RaycastHit2D checkhit = Physics2D.Raycast(source, movementDirectionNormalized, 30, mask);

        if (checkhit.transform.CompareTag("Player"))
        {
            if (playerDied != null)
            {
                playerDied();
            }

            stopPropagating = true;

        } else if (checkhit.transform.CompareTag("Boss"))
        {
            if (onBossHit != null)
            {
                onBossHit();
            }
            stopPropagating = true;
        }

    }

    /// <summary>
    /// Register before the first reflection is created, because CreateReflection copies only the
    /// subscribers present at that time.
    /// </summary>
    public void RegisterDeathListener(PlayerDied onDeath)
    {
        playerDied += onDeath;
    }

    public void RegisterBossHitListener(OnBossHit onHit)
    {
        onBossHit += onHit;
    }

    public void Hide()
    {
        hidding = true;
        showing = false;
    }
}
