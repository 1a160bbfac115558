/*
 * Builds tiny levels out of tower colliders and a bare player, then moves the player with the same
 * input state and messages that the game manager's states send. The test itself sends the model's
 * animation events, so each state that waits on a clip can be stepped through, and positions are
 * asserted on the 0.5 grid. Tests that try a second layout call EngineHost.Reset and then Begin
 * again. The world rotation matrix is static, so it is set to the down matrix at each start and
 * again in Dispose.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The player on small levels of box-collider towers on the 0.5 grid, driven by the messages
/// GameManager's states send and by the animation events the clips would send.
/// </summary>
public class PlayerTests : EngineTest
{
    /// <summary>
    /// Grid size in world units: cell (c, r) is centered at (c * 0.5, r * 0.5).
    /// </summary>
    private const float TILE = 0.5f;
    /// <summary>
    /// The child that carries the Animator and receives animation events; its rotation shows which
    /// way the player faces.
    /// </summary>
    private GameObject model;
    private PlayerController player;

    /// <summary>A tower column at grid column col, filling rows r0 to r1.</summary>
    private static void Tower(int col, int r0, int r1)
    {
        GameObject tower = new GameObject("Tower" + col);
        tower.layer = LayerMask.NameToLayer("Tower");
        // The center y is the mean of the two rows, and the height spans r1 - r0 + 1 cells. For
        // example, Tower(0, -4, 0) is centered at y -1 with height 2.5, so its top is at 0.25, and
        // row 1 above it is centered at 0.5.
        tower.transform.position = new Vector3(col * TILE, (r0 + r1) * TILE / 2f, 0f);
        tower.AddComponent<BoxCollider2D>().size = new Vector2(TILE, (r1 - r0 + 1) * TILE);
        tower.AddComponent<TowerBehaviour>();
    }

    private void Begin(int col, int row)
    {
        // Down gravity and freshly initialized input are set before the player exists, so its
        // first frame starts from a known world.
        DirectionOperations.SetWorldRotationMatrix(DirectionOperations.DOWN_MATRIX);
        TetragonInput.Instance.Initialize();
        GameObject body = new GameObject("Player");
        body.tag = "Player";
        body.layer = LayerMask.NameToLayer("Player");
        body.transform.position = new Vector3(col * TILE, row * TILE, 0f);
        model = new GameObject("Model");
        model.transform.SetParent(body.transform, false);
        model.AddComponent<Animator>();
        model.AddComponent<AnimationEventHandler>();
        // Inactive while the controller is added, so playerModel is set before the controller's
        // Awake and OnEnable run.
        body.SetActive(false);
        player = body.AddComponent<PlayerController>();
        Set(player, "playerModel", model);
        body.SetActive(true);
        EngineHost.Frame();
        // After the first frame the level is started, and three frames let the player settle into
        // its idle state.
        player.BeginLevelAction();
        EngineHost.Frames(3);
    }

    private void Move(Direction direction)
    {
        // Holds the input in that direction, then sends the start-moving message carrying the same
        // direction.
        TetragonInput.Instance.SetMovingInputDown(true);
        TetragonInput.Instance.SetMovingInputDirection(direction);
        player.OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_START_MOVING_PLAYER, direction));
    }

    private void Release()
    {
        TetragonInput.Instance.SetMovingInputDown(false);
        TetragonInput.Instance.SetMovingInputDirection(Direction.NONE);
        player.OnMessage(TetragonMessage.CreateMessage(TetragonMessageType.ON_FINISH_MOVING_PLAYER, null));
    }

    private void Animation(string animationEvent)
    {
        // SendMessage passes the event name to the model's AnimationEventHandler, as a clip event
        // would.
        model.SendMessage("OnAnimationEvent", animationEvent);
    }

    private string State()
    {
        return player.GetStateMachine().CurrentState.GetType().Name;
    }

    private void AssertAt(float x, float y)
    {
        Assert.Equal(x, player.GetPosition().x, 2);
        Assert.Equal(y, player.GetPosition().y, 2);
    }

    public override void Dispose()
    {
        // The rotation test leaves the static world matrix turned; resetting it keeps later tests
        // on down gravity.
        DirectionOperations.SetWorldRotationMatrix(DirectionOperations.DOWN_MATRIX);
        base.Dispose();
    }

    [Fact]
    public void RunsAndStopsAtAWall()
    {
        // Floor up to row 0 from column -2 to 6, and a wall at column 5 from row 1 up; the player
        // starts on the floor at column 0 (x 0, y 0.5).
        for (int c = -2; c <= 6; c++) Tower(c, -4, 0);
        Tower(5, 1, 8);
        Begin(0, 1);
        Assert.StartsWith("PlayerIdleState", State());

        Move(Direction.RIGHT);
        EngineHost.RunFor(0.3f);
        Assert.StartsWith("PlayerRunningState", State());
        EngineHost.RunFor(3f);

        // Stopped by the wall whose center is at x 2.5, the player stands in column 4 at x 2; the
        // bump state then waits for its clip to end.
        AssertAt(2f, 0.5f);
        Assert.StartsWith("PlayerWallBumpState", State());
        Animation("AnimationEnded");
        EngineHost.Frames(2);
        Assert.StartsWith("PlayerIdleState", State());
    }

    [Fact]
    public void TurnsToFaceTheOtherWay()
    {
        for (int c = -2; c <= 6; c++) Tower(c, -4, 0);
        Begin(2, 1);

        // Starting at x 1 and facing right, a left press first turns the player, and the facing is
        // already LEFT while the turn plays.
        Move(Direction.LEFT);
        EngineHost.Frames(3);
        Assert.StartsWith("PlayerTurningSideState", State());
        Assert.Equal(Direction.LEFT, player.GetCurrentFacingDirection());
        Animation("TurnSide");
        EngineHost.RunFor(0.5f);
        // The TurnSide event swings the model to 270 degrees about y.
        Assert.Equal(270f, model.transform.localEulerAngles.y, 1);

        Animation("AnimationEnded");
        EngineHost.RunFor(0.5f);
        // The player has moved left of x 1; after release it stops on a grid point, so x is a
        // multiple of 0.5.
        Assert.True(player.GetPosition().x < 0.9f);
        Release();
        EngineHost.Frames(3);
        Assert.Equal(0f, Mathf.Abs(player.GetPosition().x % TILE), 2);
    }

    [Fact]
    public void FallsOffAnEdgeAndLands()
    {
        // Columns 0 and 1 top out at row 3 and columns 2 and 3 at row 0, so from row 4 (y 2) the
        // player runs off the edge and drops three rows.
        Tower(-1, -2, 8);
        Tower(0, -2, 3);
        Tower(1, -2, 3);
        Tower(2, -2, 0);
        Tower(3, -2, 0);
        Begin(0, 4);

        Move(Direction.RIGHT);
        EngineHost.RunFor(1f);
        Assert.StartsWith("PlayerFallingState", State());
        Release();
        // Gravity starts only with the ApplyGravity event; the player lands at column 2, row 1 (x
        // 1, y 0.5).
        Animation("ApplyGravity");
        EngineHost.RunFor(1.5f);

        Assert.StartsWith("PlayerLandingState", State());
        AssertAt(1f, 0.5f);
    }

    [Fact]
    public void ClimbsAOneBlockStepOnceTheAnimationEventsArrive()
    {
        // A one-block step fills row 1 at columns 2 and 3, with a wall behind the player at column
        // -1.
        for (int c = -1; c <= 4; c++) Tower(c, -2, 0);
        Tower(2, 1, 1);
        Tower(3, 1, 1);
        Tower(-1, 1, 8);
        Begin(0, 1);

        Move(Direction.RIGHT);
        EngineHost.RunFor(1f);
        Assert.StartsWith("PlayerClimbStepState", State());
        // The climb advances only as its events arrive (horizontal speed, then input, then the end
        // of the clip), and it ends on top of the step at column 2, row 2 (x 1, y 1).
        Animation("ApplyHorizontalSpeed");
        EngineHost.RunFor(0.5f);
        Animation("EnableInput");
        Release();
        Animation("AnimationEnded");
        EngineHost.Frames(3);

        Assert.StartsWith("PlayerIdleState", State());
        AssertAt(1f, 1f);
    }

    [Fact]
    public void DiesAfterAFallFromAboveTheLimitButNotFromBelowIt()
    {
        // The player starts at row 9 on a column topped at row 8 and runs off onto columns topped
        // at row 0: a drop of eight rows (4 units), which kills it.
        Tower(-1, -2, 12);
        Tower(0, -2, 8);
        Tower(1, -2, 0);
        Tower(2, -2, 0);
        Begin(0, 9);

        Move(Direction.RIGHT);
        EngineHost.RunFor(0.5f);
        Animation("ApplyGravity");
        EngineHost.RunFor(2f);
        Assert.StartsWith("PlayerDeathState", State());

        // Rebuilt with the player at row 5 above a column topped at row 0, a drop of four rows (2
        // units) ends in a landing, so the limit lies between those two drops.
        EngineHost.Reset();
        Tower(-1, -2, 12);
        Tower(0, -2, 0);
        Tower(1, -2, 12);
        Begin(0, 5);
        EngineHost.RunFor(1.5f);
        Assert.StartsWith("PlayerLandingState", State());
    }

    [Fact]
    public void HigherObstaclesAreClimbedAsBlockOrEdgeAndALowerStepIsDropped()
    {
        // An obstacle two blocks high (rows 1 to 2) is climbed as a block.
        for (int c = -1; c <= 4; c++) Tower(c, -2, 0);
        Tower(2, 1, 2);
        Tower(3, 1, 2);
        Tower(-1, 1, 8);
        Begin(0, 1);
        Move(Direction.RIGHT);
        EngineHost.RunFor(1f);
        Assert.StartsWith("PlayerClimbBlockState", State());

        EngineHost.Reset();
        for (int c = -1; c <= 4; c++) Tower(c, -2, 0);
        // An obstacle three blocks high (rows 1 to 3) is climbed as an edge.
        Tower(2, 1, 3);
        Tower(3, 1, 3);
        Tower(-1, 1, 8);
        Begin(0, 1);
        Move(Direction.RIGHT);
        EngineHost.RunFor(1f);
        Assert.StartsWith("PlayerClimbEdgeState", State());

        EngineHost.Reset();
        // Starting at row 2 on columns topped at row 1, the player steps down one row to column 2
        // (x 1, y 0.5), with walls at columns -1 and 4 bounding the run.
        Tower(-1, -2, 8);
        Tower(0, -2, 1);
        Tower(1, -2, 1);
        Tower(2, -2, 0);
        Tower(3, -2, 0);
        Tower(4, -2, 8);
        Begin(0, 2);
        Move(Direction.RIGHT);
        EngineHost.RunFor(1f);
        Release();
        Animation("AnimationEnded");
        EngineHost.Frames(3);
        AssertAt(1f, 0.5f);
    }

    [Fact]
    public void WorldRotationTurnsThePlayerAndItsGravity()
    {
        for (int c = -1; c <= 3; c++) Tower(c, -2, 0);
        Tower(3, 1, 8);
        Tower(-1, 1, 8);
        Begin(0, 1);

        // The start event puts the player in its rotating state; the finish event carries a
        // direction and a count, and the world matrix is turned clockwise right after it.
        GameEventManager.Instance.DispatchEvent(RotationEvent.START_WORLD_ROTATION, null);
        EngineHost.Frames(2);
        Assert.StartsWith("PlayerRotatingWorldState", State());
        EngineHost.RunFor(0.5f);
        GameEventManager.Instance.DispatchEvent(RotationEvent.FINISH_WORLD_ROTATION, new object[] { Direction.LEFT, 1 });
        DirectionOperations.RotateWorldRotationMatrix(DirectionOperations.CLOCKWISE_ROTATION);
        EngineHost.RunFor(2f);

        // After the clockwise turn, gravity points right and the body is rolled 90 degrees about
        // z; falling right against the wall at column 3, it rests at x 1 (column 2).
        Assert.Equal(Direction.RIGHT, player.GetGravityDirection());
        Assert.Equal(90f, player.transform.eulerAngles.z, 1);
        Assert.Equal(1f, player.GetPosition().x, 2);
    }
}
