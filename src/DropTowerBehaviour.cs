/*
 * Makes an upright tower shake and then fall when Drop is called. Drop starts a chain of short
 * random tweens that shift the child sprites sideways, and each tween's completion queues the next
 * until the configured shake time has passed. Then the sprites are re-centered and the tower moves
 * to its lowest position under physics. While a drop runs, the dropping flag blocks new drops and
 * tower input stays off until OnDropEnd restores canInteract. A looping shake sound plays for the
 * whole sequence and stops at the end or when the object is destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(TowerBehaviour))]
public class DropTowerBehaviour : MonoBehaviour
{
    [SerializeField]
    private DropTowerScriptableObject scriptableObject;
    [SerializeField] float dropAcceleration = 6;
    [SerializeField] bool canInteract;

    /// <summary>
    /// Defaults that Awake replaces with the values from the assigned DropTowerScriptableObject,
    /// which must therefore be set.
    /// </summary>
    private float shakeHertz = 0.01f;
    private float shakeTime = 2;
    private float shakeDistance = 0.12f;

    private float initialShakeTime;

    private TowerBehaviour tower;
    private PotaTween shakeTween;
    private Vector2 shakeDirection;
    private Vector3 initialPosition;

    bool dropping = false;
    SpriteRenderer[] towerSprites;

    void Awake()
    {
        shakeHertz = scriptableObject.shakeHertz;
        shakeTime = scriptableObject.shakeTime;
        shakeDistance = scriptableObject.shakeDistance;
        tower = GetComponent<TowerBehaviour>();
        // Input starts at the serialized canInteract value and returns to it after every drop.
        tower.InputEnabled = canInteract;
        towerSprites = GetComponentsInChildren<SpriteRenderer>();
    }

    
    private void OnCompleteShake(PotaTween tween)
    {
        // Elapsed time since the shake began. While it is below shakeTime, another leg of
        // shakeHertz seconds starts toward a fresh random offset, so the defaults 0.01 and 2 give
        // at most about 200 legs.
        float timeAux = Time.time - initialShakeTime;
        Vector2 auxUp = transform.up;
        // The rounded sum of the up vector's parts gives the fall sign that scales
        // dropAcceleration; up (0,1) gives 1 and up (0,-1) gives -1.
        float direction = auxUp.x + auxUp.y;
        direction = Mathf.RoundToInt(direction);

        if(timeAux < shakeTime)
        {
            shakeTween.SetDuration(shakeHertz);
            shakeTween.SetFloat(transform.up.x == 0 ? initialPosition.x : initialPosition.y, GetRandomShakeDirection());
            shakeTween.Play();
        }
        else
        {
            // Re-centers the sprites before the fall so no shake offset remains while the tower
            // moves.
            SetSpritePositionToInitial();
            tower.MoveToMinPositionWithPhysics(dropAcceleration * direction, OnDropEnd);
            shakeTween.Stop();
        }
    }

    private void OnDropEnd()
    {
        AudioManager.Instance.StopLoopingSoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.WILLOFTHEWORLD_SHAKE]);
        dropping = false;
        tower.InputEnabled = canInteract;
    }

    void OnDestroy()
    {
        AudioManager.Instance.StopLoopingSoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.WILLOFTHEWORLD_SHAKE]);
    }

    public void Drop()
    {
        // Drop goes ahead only when the tower's up vector matches the vector for Direction.UP and
        // no drop is already running.
        bool dropDirectionIsCorrect = (Vector2)transform.up == DirectionOperations.DirectionToVector(Direction.UP, true);
        if(dropping || !dropDirectionIsCorrect)
        {
            return;
        }

        // A next position within 0.001 units of the current one means there is nowhere to fall, so
        // nothing starts and input is left as it was.
        Vector2 nextPosition = tower.GetNextPosition(-transform.up, true);

        if (Vector2.Distance(nextPosition, transform.position) <= 0.001f)
        {
            return;
        }

        tower.InputEnabled = false;

        dropping = true;
        initialPosition = transform.position;
        shakeTween = PotaTween.Create(gameObject, 55);
        // The tween starts from the tower's world x when up has no x part, otherwise from its
        // world y, and heads toward a random offset.
        shakeTween.SetFloat(transform.up.x == 0 ? initialPosition.x : initialPosition.y, GetRandomShakeDirection());
        shakeTween.SetDuration(shakeHertz);
        shakeTween.onComplete.AddListener(OnCompleteShake);
        shakeTween.UpdateCallback(UpdateSpritesPositions);
        initialShakeTime = Time.time;
        shakeTween.Play();
        AudioManager.Instance.PlayLoopingSoundEffect(TetragonConstants.FMODEventsPath.eventPaths[SoundEffectName.WILLOFTHEWORLD_SHAKE]);
    }

    private void SetSpritePositionToInitial()
    {
        for (int i = 0; i < towerSprites.Length; i++)
        {
            Vector3 aux = towerSprites[i].transform.localPosition;
            // Scaling by Vector2.up keeps only y, and the conversion back to Vector3 sets z to 0,
            // so each sprite's local x and z become 0.
            Vector3 newPos = Vector2.Scale(aux, Vector2.up);
            towerSprites[i].transform.localPosition = newPos;
        }
    }

    private void UpdateSpritesPositions()
    {
        float floatValue = shakeTween.Float.Value;

        for(int i = 0; i < towerSprites.Length; i++)
        {
            Vector3 aux = towerSprites[i].transform.localPosition;
            // Writes the current tween value into each sprite's local x and keeps its y and z.
            Vector3 newPos = new Vector3(floatValue, aux.y, aux.z);
            towerSprites[i].transform.localPosition = newPos;
        }

    }

    private float GetRandomShakeDirection()
    {
        // Random.value lies in [0,1], so the result lies in [-shakeDistance/2, shakeDistance/2],
        // which is [-0.06, 0.06] for 0.12.
        return UnityEngine.Random.value * shakeDistance - shakeDistance / 2;
    }
}
