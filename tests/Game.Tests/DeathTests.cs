/*
 * Checks death and game over in a FRUITFUL_FOREST level built by GameSceneHarness. Each test
 * starts level 0 and may reshape it with floors, towers and trigger areas. It then drives frames
 * and touches through EngineHost. Assertions read the player state by its state class name, event
 * counts from game.Events, and private UI fields through Get.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Death, respawn and game over: KILL_PLAYER, a spike or a fall puts the player in
/// PlayerDeathState, which sends PLAYER_DEATH and then RESET_LEVEL; the level scene is reloaded.
/// </summary>
public class DeathTests : EngineTest
{
    [Fact]
    public void KilledPlayerDiesAndTheLevelIsReloaded()
    {
        // Kept so the test can later check that the reload replaced this player.
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);
        PlayerController before = game.Player;

        GameEventManager.Instance.DispatchEvent(GameEvent.KILL_PLAYER);
        EngineHost.Frames(3);
        // Three frames let the event reach the player and its state machine switch.
        Assert.StartsWith("PlayerDeathState", before.GetStateMachine().CurrentState.GetType().Name);
        Assert.Equal(1, game.Events.Count(PlayerEvent.PLAYER_DEATH));
        Assert.True(Get<GameObject>(game.DeathScreen, "whiteScreen").activeSelf);

        EngineHost.RunFor(1.2f);
        Assert.Equal(1, game.Events.Count(SceneEvent.RESET_LEVEL));
        // Unity's overloaded equality makes a destroyed object equal null, so this shows the old
        // player went with the reloaded scene.
        Assert.True(before == null);
        Assert.Equal("FF_Lv_01", game.CurrentScene.name);
        Assert.StartsWith("PlayerIdleState", game.Player.GetStateMachine().CurrentState.GetType().Name);
        // START_GAME has come twice: once at the first start and once after the reset.
        Assert.Equal(2, game.Events.Count(GameEvent.START_GAME));

        // A wake-up closes the death screen: the black fade comes on.
        GameEventManager.Instance.DispatchEvent(PlayerEvent.PLAYER_WAKE_UP);
        Assert.True(Get<GameObject>(game.DeathScreen, "blackFade").activeSelf);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    private static string PlayerState(PlayerController player)
    {
        return player.GetStateMachine().CurrentState.GetType().Name;
    }

    [Fact]
    public void ASpikeOrAFallKillsAndADeadlyDropAheadIsMarked()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            // A gap between the two floors, with towers only far below it, leaves a deadly drop
            // ahead of the player.
            GameSceneHarness.Floor(level, -4, 1);
            GameSceneHarness.Floor(level, 8, 9);
            for (int c = 2; c <= 7; c++)
            {
                GameSceneHarness.Tower(level, c, -24, -20);
            }
            level.GetComponentInChildren<PlayerController>().transform.position = new Vector3(0.5f, 0.5f, 0f);
        });
        GameObject marker = Get<GameObject>(game.CurrentScene.GetComponentInChildren<DeathFeedback>(), "feedback");
        Assert.True(marker.activeSelf);
        // The marker is placed at the drop ahead of the player.
        Assert.Equal(new Vector2(1f, -7.5f), (Vector2)marker.transform.position);

        GameObject spike = new GameObject("Spike");
        spike.transform.position = game.Player.transform.position;
        // A trigger at the player's position makes the spike's collision fire on the next physics
        // steps.
        spike.AddComponent<BoxCollider2D>().isTrigger = true;
        spike.AddComponent<SpikeBehaviour>();
        EngineHost.Frames(3);
        Assert.StartsWith("PlayerDeathState", PlayerState(game.Player));
        // Removed so the respawned player is not killed again at the same spot.
        Object.Destroy(spike);
        EngineHost.RunFor(1.2f);
        Assert.StartsWith("PlayerIdleState", PlayerState(game.Player));

        // Holding the right arrow walks the player off the floor's edge.
        EngineHost.SetTouches(GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowRight)));
        EngineHost.RunFor(0.5f);
        EngineHost.SetTouches();
        // Sends the animation event by hand so the fall starts applying gravity.
        game.Player.GetComponentInChildren<Animator>().SendMessage("OnAnimationEvent", "ApplyGravity");
        EngineHost.RunFor(2f);
        Assert.StartsWith("PlayerDeathState", PlayerState(game.Player));
        // The second death, after the spike, comes from the fall.
        Assert.Equal(2, game.Events.Count(PlayerEvent.PLAYER_DEATH));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void ASoftFallingTunnelCarriesTheFallerDownAndItFallsAgainOnLeavingIt()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0, level =>
        {
            GameSceneHarness.Floor(level, -4, 1);
            GameSceneHarness.Tower(level, 2, -16, -12);
            // The tunnel's trigger box is centred at y -2.25 and is 3 tall, so it spans y -3.75 to
            // -0.75 below the floor's edge.
            GameObject tunnel = GameSceneHarness.Child(level, "SoftFallingTunnel", new Vector3(1f, -2.25f, 0f));
            tunnel.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 3f);
            tunnel.GetComponent<BoxCollider2D>().isTrigger = true;
            tunnel.AddComponent<SoftFallingTunnelArea>();
            level.GetComponentInChildren<PlayerController>().transform.position = new Vector3(0.5f, 0.5f, 0f);
        });

        EngineHost.SetTouches(GameSceneHarness.Finger(1, game.ScreenOf(game.ArrowRight)));
        EngineHost.RunFor(0.5f);
        EngineHost.SetTouches();
        game.Player.GetComponentInChildren<Animator>().SendMessage("OnAnimationEvent", "ApplyGravity");
        GameSceneHarness.RunUntil(() => PlayerState(game.Player).StartsWith("PlayerSoftFallingTunnelState"), 2f);
        GameSceneHarness.RunUntil(() => PlayerState(game.Player).StartsWith("PlayerFallingState"), 6f);
        // The player leaves the tunnel and starts falling between y -5 and -4.
        Assert.InRange(game.Player.GetPosition().y, -5f, -4f);

        // Below the tunnel the player falls the rest of the way, from the tunnel's end: a drop that
        // would kill from the edge does not.
        EngineHost.RunFor(3f);
        // Lands at -5.5, within two decimal places, without a PLAYER_DEATH.
        Assert.Equal(-5.5f, game.Player.GetPosition().y, 2);
        Assert.Equal(0, game.Events.Count(PlayerEvent.PLAYER_DEATH));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void GameOverCallerLoadsGameOverOnceTheScreenIsCovered()
    {
        GameSceneHarness game = GameSceneHarness.Start(Ambient.FRUITFUL_FOREST, 0);

        // Adds the caller to the level and starts the game over at once.
        game.CurrentScene.AddComponent<GameOverCaller>().GameOver();
        Image black = Get<Image>(game.UI, "blackScreen");
        EngineHost.RunFor(1f);
        Assert.True(black.gameObject.activeInHierarchy);
        // After one second the black screen is only partly opaque and the game scene is still
        // active.
        Assert.InRange(black.color.a, 0.5f, 0.9f);
        Assert.Equal(SceneNames.MAIN, SceneManager.GetActiveScene().name);

        EngineHost.RunFor(0.6f);
        // Another 0.6 seconds covers the screen, and the game over scene is then loaded.
        Assert.Equal(SceneNames.GAME_OVER, SceneManager.GetActiveScene().name);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }
}
