/*
 * Coordinates all TowerBehaviours for a level. BeginLevelAction collects them, builds a pool of
 * ten feedback objects and starts steam and loose towers. Drag input enters MoveTowerDefault,
 * which records the start position, dispatches a move event, moves mirror partners, tints the
 * active feedback and calls MoveTower. The first move of a different tower grabs it, showing
 * feedback and starting the audio. OnReleaseTower deselects, advances to the next pooled feedback,
 * snaps to grid, dispatches events and swaps the looping sound for the snap sound.
 * BeginLevelAction must run before any movement.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;
using TetragonConstants;

public class TowerManager : LevelActor
{
    // ---------------------------------------------
    // Name： TowerManager.cs

    // Desc： Mantém a referencia de todas as torres.
    //        Manipula as torres para funcionar em conjunto.
    //        Instancia o pool de feedback.
    // ---------------------------------------------

    [SerializeField]
    private TowerFeedback feedbackPrefab;

    [SerializeField]
    private GameObject deathFeedbackPrefab;

    /// <summary>
    /// feedbackIndex picks the pooled feedback for the current grab. It advances on release and
    /// wraps at the pool size, so a feedback that is still fading out is not reused right away.
    /// </summary>
    private List<TowerFeedback> feedbackPool;
    private List<TowerBehaviour> towers;

    private TowerBehaviour currentTower;

    private int feedbackIndex;
    /// <summary>
    /// Accumulates over one drag, stays within -1 to 1 and resets on release.
    /// </summary>
    private float currentTowerPitch;
    /// <summary>
    /// True between drags. The first MoveTowerDefault of a drag clears it and stores
    /// towerInicialPosition, which release compares against.
    /// </summary>
    private bool firstToweMovement = true;
    private Vector2 towerInicialPosition;

    // ---------------------------------------------
    // Name： CurrentMovingTower
    // Desc： Auto-Property para torre atual que esta se movendo
    // ---------------------------------------------
    public TowerBehaviour CurrentMovingTower
    {
        get { return currentTower; }
    }

    // ---------------------------------------------
    // Name： BeginLevelAction
    // Desc： Start utilizado para inicializer do TowerManager
    // ---------------------------------------------
    
    public override void BeginLevelAction()
	{
		// Only towers found here are tracked. For any other tower, MoveTower logs an error instead
		// of moving it.
		towers = FindObjectsOfType<TowerBehaviour>().ToList();
        SetupFeedbackPool();

        for(int i = 0; i < towers.Count; i ++)
        {
            SteamTowerBehaviour sTowerBehaviour = towers[i].GetComponent<SteamTowerBehaviour>();
            LooseTowerBehaviour lTowerBehaviour = towers[i].GetComponent<LooseTowerBehaviour>();

            if(sTowerBehaviour)
                towers[i].GetComponent<SteamTowerBehaviour>().StartTimerWithDelay(1f);
            
            if(lTowerBehaviour)
                towers[i].GetComponent<LooseTowerBehaviour>().BeginLevelAction();
        }

        if(towers.Count > 0)
        {
            // Caches the first tower's child sprite material, so that tower needs a SpriteRenderer
            // child.
            AssetBundleCache.spriteDefaultMaterial = towers[0].GetComponentInChildren<SpriteRenderer>().sharedMaterial;
        }else
        {
            Debug.LogWarning("Tower manager running without tower");
        }
    }

    public override void EndLevelAction()
    {
        for(int i = 0; i < towers.Count; i ++)
        {
            LooseTowerBehaviour lTowerBehaviour = towers[i].GetComponent<LooseTowerBehaviour>();
            if(lTowerBehaviour)
                towers[i].GetComponent<LooseTowerBehaviour>().EndLevelAction();
        }
    }

    private void SetupFeedbackPool()
    {
        feedbackPool = new List<TowerFeedback>();

        for (int i = 0; i < 10; i++)
        {
            GameObject instance = Instantiate(feedbackPrefab.gameObject);
            instance.transform.parent = transform;

            // Staggered sorting gives each instance its own range: i=0 gives masks 100–105 and
            // sprites 102, and i=1 gives 105–110 and sprites 107.
            int order = 100 + (i * 5);

            SpriteMask[] masks = instance.GetComponentsInChildren<SpriteMask>();
            for (int c = 0; c < masks.Length; c++)
            {
                masks[c].frontSortingOrder = order + 5;
                masks[c].backSortingOrder = order;
            }

            SpriteRenderer[] sprites = instance.GetComponentsInChildren<SpriteRenderer>();
            for (int c = 0; c < sprites.Length; c++)
            {
                sprites[c].sortingOrder = order + 2;
            }

            // Pooled instances stay inactive until OnGrabTower enables one.
            instance.SetActive(false);

            feedbackPool.Add(instance.GetComponent<TowerFeedback>());
        }
    }

    // ---------------------------------------------
    // Name： MoveTower
    // Desc： Usado no slidesystem para movimentar a torre em uma certa distancia
    //        atribuida no slide
    // ---------------------------------------------
    public void MoveTower(Vector2 positionDelta, TowerBehaviour tower)
    {
        int index = towers.IndexOf(tower);
        // A drag's first move, or a move on a different tower, triggers the grab that sets
        // currentTower.
        if (currentTower == null || currentTower != tower)
        {
            OnGrabTower(tower);
        }
        if (index > -1)
        {
            SetTowerMovementAudioParameter(tower, positionDelta);

            // After the grab, currentTower is the same tower that was passed in.
            currentTower.MoveToPosition(positionDelta);

            if(!currentTower.TowerGlowState)
            {
                currentTower.OnSelection();
            }
        }
        else
        {
            Debug.LogError("Tower not found in list. Aborting movement");
        }
    }

    // ---------------------------------------------
    // Name： SetTowerMovementAudioParameter
    // Desc： Configura dinamicamente o parametro do som de movimento da torre ( tower_moving )
    //        Utiliza o norte como referencia para calcular o parametro
    //        Exemplo: ao orientar torre para sentido norte/sul ao movimentar se a torre se move
    //        para o norte.. adiciona no pitch. Se a torre  se move para o sul subtrai do pitch.
    //        Obs.: No slidesystem, configuração é apenas no sentido norte
    // ---------------------------------------------
    private void SetTowerMovementAudioParameter(TowerBehaviour tower, Vector2 positionDelta)
    {
        // Scaling up by itself squares each component, so an axis-aligned tower gives (0,1) or
        // (1,0).
        Vector2 rotationVector = Vector2.Scale(tower.transform.up, tower.transform.up);
        rotationVector.x = Constants.IsZero(rotationVector.x);
        rotationVector.y = Constants.IsZero(rotationVector.y);

        Vector2 rotationVectorDirection = Vector2.Scale(rotationVector, positionDelta);
        // Mathf.Sign returns 1 for zero, so a zero component leaves the sign to the other, e.g.
        // (0,-0.2) gives -1, and the pitch drops by 0.2.
        float rotationVectorDirectionAxisSignal = Mathf.Sign(rotationVectorDirection.x) * Mathf.Sign(rotationVectorDirection.y);
       
        currentTowerPitch += rotationVectorDirection.magnitude * rotationVectorDirectionAxisSignal;
        currentTowerPitch = Mathf.Clamp(currentTowerPitch, -1.0f, 1.0f);

        AudioManager.Instance.SetSoundParameter(AudioParameterType.PITCH, currentTowerPitch, FMODEventsPath.eventPaths[SoundEffectName.TOWER_MOVING_DEFAULT]);
    }

    public void MoveTowerDefault(Vector2 deltaPosition, TowerBehaviour tower)
    {
        // The release handler applies the same guard, so a disabled tower is neither moved nor
        // released.
        if(!tower.InputEnabled && !tower.editModeEnabled)
            return;

        if(firstToweMovement)
        {
            firstToweMovement = false;
            towerInicialPosition = tower.transform.position;
        }

        GameEventManager.Instance.DispatchEvent(TowerEvent.TOWER_MOVE, tower);

        var mirror = tower.GetComponent<MirrorTowerBehaviour>();
        if(mirror != null)
        {
            // Mirror partners get the tower's next position and the delta from its current
            // position.
            var position = tower.GetNextPosition(deltaPosition, true);
            var delta = tower.GetNextPosition(deltaPosition, true) - (Vector2)tower.transform.position;
            mirror.MoveMirroringTowers(delta,position);
        }

        if(deltaPosition != Vector2.zero && Constants.IsZero(Vector2.Dot(deltaPosition,tower.transform.up)) != 0)
        {
            // The feedback turns red when the next position equals the current one (the tower
            // cannot move) and green otherwise. On a drag's first call, OnGrabTower, reached later
            // through MoveTower, resets it to green.
            if(tower.GetNextPosition(deltaPosition, true) == (Vector2)tower.transform.position )
            {
                foreach(var sprite in feedbackPool[feedbackIndex].GetComponentsInChildren<SpriteRenderer>())
                {
                    sprite.color = new Color(1,0,0,sprite.color.a);
                }
            }else
            {
                foreach(var sprite in feedbackPool[feedbackIndex].GetComponentsInChildren<SpriteRenderer>())
                {
                sprite.color = new Color(0,1,0,sprite.color.a);
                }
            }
        }

        MoveTower(deltaPosition, tower);
    }

    private void OnGrabTower(TowerBehaviour tower)
    {
        tower.OnSelection();

        currentTower = tower;

        feedbackPool[feedbackIndex].gameObject.SetActive(true);
        feedbackPool[feedbackIndex].SelectTower(tower);

        // Only the RGB values change; each sprite keeps its alpha so the running fade is not
        // disturbed.
        foreach(var sprite in feedbackPool[feedbackIndex].GetComponentsInChildren<SpriteRenderer>())
        {
            sprite.color = new Color(0,1,0,sprite.color.a);
        }

        // Check and do tower mirror
        var mirror = tower.GetComponent<MirrorTowerBehaviour>();
        if(mirror != null) 
        {
          mirror.OnMirrorGrab();
        }

        // Play audio grab
        AudioManager.Instance.PlaySoundEffect(FMODEventsPath.eventPaths[SoundEffectName.TOWER_GRAB_DEFAULT], false);

        // Play tower moving audio
        AudioManager.Instance.PlayLoopingSoundEffect(FMODEventsPath.eventPaths[SoundEffectName.TOWER_MOVING_DEFAULT], false);
    }

    public void OnReleaseTower(TowerBehaviour tower)
    {
        if(!tower.InputEnabled && !tower.editModeEnabled)
            return;

        tower.OnDeselection();

        // The pool index advances only if a feedback was shown, so a release without a grab leaves
        // it unchanged.
        if(feedbackPool[feedbackIndex].isActiveAndEnabled)
        {
            feedbackPool[feedbackIndex].DeselectTower();
            feedbackIndex++;

            if (feedbackIndex >= feedbackPool.Count)
                feedbackIndex = 0;
        }

        currentTower = null;
        currentTowerPitch = 0;

        int index = towers.IndexOf(tower);

        if (index > -1)
        {
            towers[index].SnapToGrid();

            // Check and snap other towerS
            var mirror = tower.GetComponent<MirrorTowerBehaviour>();
            if(mirror != null) {
                mirror.SnapToGridMirroringTowers();
            }
        }

        // The move is counted only if the tower ended more than 0.5 units from where the drag
        // started.
        if (!firstToweMovement && Vector2.Distance(towerInicialPosition, tower.transform.position) > 0.5f)
        {
            GameEventManager.Instance.DispatchEvent(TowerEvent.COUNT_TOWER_MOVE, null);
        }
        // Reset here so the next drag records a fresh start position.
        firstToweMovement = true;

        GameEventManager.Instance.DispatchEvent(TowerEvent.FINISHED_TOWER_MOVE, tower);

        // Stop tower moving audio
        AudioManager.Instance.StopLoopingSoundEffect(FMODEventsPath.eventPaths[SoundEffectName.TOWER_MOVING_DEFAULT]);

        // Play audio snap
        AudioManager.Instance.PlaySoundEffect(FMODEventsPath.eventPaths[SoundEffectName.TOWER_SNAP_DEFAULT], false);
    }
}
