/*
 * Declares the player's contract: running and falling values with their limits, ray origins and
 * collision results on four sides, grid snapping, animation and tween access, interaction flags,
 * and hook methods for climbing, dropping, landing, wall bump, jumping, power use and world
 * rotation. GetStateMachine returns a state machine whose generic argument is IPlayer itself, so
 * it works with this interface rather than a concrete player class. Most members come as getter
 * and setter pairs, so the same value can be read by one caller and replaced by another.
 */
using System;
using System.Collections;
using UnityEngine;

public interface IPlayer
{
    string GetSpecialAnimationName();
    TetragonStateMachine<IPlayer> GetStateMachine();
    Vector2 GetPosition();
    Vector3 GetEulerAngles();
    Vector2 GetFacingDirectionVector();
    Vector2 GetTransformDown();
    Vector2 GetTransformRight();
    Vector2 GetTransformUp();
    /// <summary>
    /// Running and falling each have a velocity, an acceleration and a limit, all with matching
    /// setters below; friction has an acceleration and a threshold.
    /// </summary>
    Vector2 GetRunningVelocity();
    Vector2 GetFallingVelocity();
    float GetRunningAcceleration();
    float GetFrictionAcceleration();
    /// <summary>
    /// This rotating-world flag is separate from the one read by
    /// GetRotatingWorldOutsidePlayerStatePipeline, and each has its own setter.
    /// </summary>
    bool GetRotatingWorld();
    void SetCanRotate(bool canRotate);
    bool GetCanRotate();
    bool IsOnCinematic();
    bool CanSuperJump();
    bool GetPrematureLandingEnable();
    bool GetInsideGemFragmentArea();
    float getFrictionThreshold();
    float GetFallingAcceleration();
    bool GetRotatingWorldOutsidePlayerStatePipeline();
    float GetRunningVelocityLimit();
    /// <summary>
    /// The finishing callback receives a GameObject, as does the one passed to
    /// StartLeverInteractEnterAnimation.
    /// </summary>
    void StartCollectGemAnimation(Action<GameObject> onFinishCallback);
    float GetFallingVelocityLimit();
    /// <summary>
    /// Ray origins come as one array per side, forward, backward, bottom and top, alongside the
    /// matching collision arrays.
    /// </summary>
    Vector2[] GetForwardRayOrigins();
    Vector2[] GetBackwardRayOrigins();
    Vector2[] GetBottomRayOrigins();
    float GetRotateWorldVerticalPositionOffset();
    void SetRotatingWorld(bool v);
    float GetEnterRotateWorldAnimationDuration();
    Vector2[] GetTopRayOrigins();
    float GetRayOriginOffset();
    Direction GetCurrentFacingDirection();
    /// <summary>
    /// Collision results are arrays of RaycastHit2D, so each side can report several hits at once.
    /// </summary>
    RaycastHit2D[] GetForwardCollisions();
    RaycastHit2D[] GetBackwardCollisions();
    void SetShowSuperJumpFeedback(bool onSuperJumpArea);
    void SetShowBurstFeedback(bool onSuperJumpArea);
    RaycastHit2D[] GetBottomCollisions();
    RaycastHit2D[] GetTopCollisions();
    bool GetRunningEnabled();
    bool GetClimbStepEnabled();
    bool GetClimbBlockEnabled();
    bool GetClimbEdgeEnabled();
    int GetClimbEdgeHeight();
    Vector2 GetLimitPosition();
    Vector2 GetNextPosition();
    Animator GetAnimator();
    void UsingCinematicAnimatorController();
    void UsingDefaultAnimatorController();
    bool GetFalling();
    bool CanBump();
    bool GetInLandingRange();
    bool GetTurnTweenStarted();
    bool GetApplyGravity();
    void SetCurrentFacingDirection(Direction direction);
    void CalculateAndApplyMovementFalling();
    void CalculateAndApplyMovementFloating();
    GameObject GetPlayerModel();
    void SetPosition(Vector2 position);
    Direction GetGravityDirection();
    void SetRotatingWorldOutsidePlayerStatePipeline(bool v);
    void SetEulerAngles(Vector3 eulerAngles);
    void SetRunningVelocity(Vector2 runningVelocity);
    void SetFallingVelocity(Vector2 newFallingVelocity);
    void SetRunningAcceleration(float newRunningAcceleration);
    void SetFrictionAcceleration(float newFrictionAcceleration);
    void SetFallingAcceleration(float newFallingAcceleration);
    void SetRunningVelocityLimit(float newRunningVelocityLimit);
    void SetFallingVelocityLimit(float newFallingVelocityLimit);
    void SetCurrentRunningDirection(Direction newDirection);
    void SetShowDeathFeedback(bool show);
    void SetInputEnabled(bool enabled);
    void SetApplyGravity(bool apply);
    /// <summary>
    /// force is optional and false by default.
    /// </summary>
    void PlayAnimation(string animationName, bool force = false);
    /// <summary>
    /// scale is optional and defaults to 1, here and in MoveWithVelocity.
    /// </summary>
    void CalculateAndApplyMovement(float scale = 1f);
    void CollectGem();
    void MoveWithVelocity(float scale = 1f);
    void MoveToLimitPosition();
    void FlipRaycasters();
    void UpdateIdleCollisions();
    PotaTween GetModelPotaTween();
    void UpdateIdleCollisionsBackward();
    void UpdateFallingCollisions();
    void UpdateTopCollisions();
    void SnapToGrid();
    void SnapToGridVertically();
    void SnapToGridHorizontally();
    void SetUpdateHorizontalSpeedFromAnimation(bool value);
    float GetClimbStepFirstStepPositionDisplacement();
    float GetClimbStepFirstStepAnimationTime();
    void UpdateClimbEdgePosition();
    /// <summary>
    /// Takes the pivot height of the front ray and a displacement, and returns the distance as a
    /// float.
    /// </summary>
    float GetFacingEdgeDistance(FrontRaycastCollisionPivotHeight raycastOrigin, float displacement);
    void UpdateTurnOnIdlePosition();
    void ResetIdleAnimationVariationTime();
    /// <summary>
    /// Finishing and cancelling a world rotation take the same arguments, a direction and a scale.
    /// </summary>
    void OnFinishWorldRotation(Direction direction, float scale);
    void UpdateIdleAnimations(bool value = false);
    /// <summary>
    /// Because edgePosition is an out parameter, any implementation must assign it on every return
    /// path, including when the result is false.
    /// </summary>
    bool WillFallFromAnEdge(out Vector2 edgePosition);
    void OnCancelWorldRotation(Direction direction, float scale);
    bool ValidEdgeFall();
    void SetTurnTweenStarted(bool value);
    bool GetInsideSpecialInteractableObject();
    Vector2 GetInteractableObjectTargetPosition();
    void StartLeverInteractEnterAnimation(Action<GameObject> onFinishedCallback);
    bool GetInputEnabled();
    void StartLeverInteractExitAnimation();
    bool GetInsideSoftFallArea();
    bool GetInsideWindTunnel();
    PotaTween GetPotaTween();
    void StartEnterPortalFadingRoutine();
    void ValidateWorldRotation();
    bool GetValidWorldRotation();
    /// <summary>
    /// Turning while running and turning while idle each pair a duration with an AnimationCurve.
    /// </summary>
    float GetTurnSideRunningAnimationDuration() ;
    AnimationCurve GetTurnSideRunningAnimationCurve();
    float GetTurnSideIdleAnimationDuration();
    AnimationCurve GetTurnSideIdleAnimationCurve();
    /// <summary>
    /// Matches the signature of MonoBehaviour.StartCoroutine, so a MonoBehaviour implementer
    /// satisfies this member with its inherited method.
    /// </summary>
    Coroutine StartCoroutine(IEnumerator routine);
    /// <summary>
    /// Returns an IEnumerator, so it can be run through StartCoroutine above with the given delay.
    /// </summary>
    IEnumerator WaitToWakeUp(float delay);
    bool StandingOnDeadlySteamTower();
    bool InteractingWithDeadlySteamTower();
    void CheckStandingOnDropTower();
    void ApplyFocus();
    void RemoveFocus();
    void SetEarlyTransition(bool value);
    bool GetEarlyTransition();
    SurfaceType GetInteractingSurfaceType();
    Vector2 GetSoftFallingBottomPosition();
    void StartSoftFallingTunnelBehaviour();
    /// <summary>
    /// Power use has enter, per-frame update, fixed update and exit hooks, plus a separate stop
    /// call.
    /// </summary>
    void OnEnterUsingPower();
    void OnUpdateUsingPower();
    void OnFixedUpdateUsingPower();
    void OnExitUsingPower();
    void OnStopUsingPower();
    void SetPotaTweenRotateToTurnSide();
    void OnSideCollisionWithUnclimbableTower(GameObject collisionObject);
    /// <summary>
    /// Besides update and exit, the climb and drop hooks include an animation-ended call and an
    /// animator-move call for each of climb step, climb block, climb edge, drop step and drop
    /// block.
    /// </summary>
    void OnUpdateClimbStep();
    void OnExitClimbStep();
    void OnClimbStepAnimationEnded();
    void OnClimbStepAnimatorMove();
    void OnEnterClimbBlock();
    void OnUpdateClimbBlock();
    void OnExitClimbBlock();
    void OnClimbBlockAnimationEnded();
    void OnClimbBlockAnimatorMove();
    SurfaceType GetCurrentSurface();
    void OnEnterClimbEdge();
    void OnUpdateClimbEdge();
    void OnExitClimbEdge();
    void OnClimbEdgeAnimationEnded();
    void OnClimbEdgeAnimatorMove();
    void SetPotaTweenMoveToFacingEdge();
    void OnEnterDropStep();
    void OnUpdateDropStep();
    void OnExitDropStep();
    void OnDropStepAnimationEnded();
    void OnDropStepAnimatorMove();
    void OnEnterDropBlock();
    void OnUpdateDropBlock();
    void OnDropBlockAnimationEnded();
    void OnDropBlockAnimatorMove();
    void OnFallingAnimatorMove();
    void OnEnterLanding();
    void OnUpdateLanding();
    void OnFixedUpdateLanding();
    void OnExitLanding();
    void OnEnterWallBump();
    void OnUpdateWallBump();
    void OnFixedUpdateWallBump();
    void OnExitWallBump();
    void OnEnterJumping();
    void OnUpdateJumping();
    void OnFixedUpdateJumping();
    void OnExitJumping();
    void OnEnterRotatingWorld();
    void OnUpdateRotatingWorld();
    void OnFixedUpdateRotatingWorld();
    void OnExitRotatingWorld();
    void UpdateRotation(float rotationOffset);
    void SetStartWorldRotationCallback(Action callback);
    void OnStopWorldRotation();
    void OnEnterLookingFor();
}
