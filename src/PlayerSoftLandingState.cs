/// <summary>
/// Landing variant that replaces the parent's entry logic. It plays Landing, zeroes running
/// velocity, disables input, snaps vertically to the grid and plays the ground-touch sound with no
/// surface.
/// </summary>
public class PlayerSoftLandingState<T> : PlayerLandingState<T> where T : IPlayer
{

	public override void OnEnter(T t)
	{
		// target is set directly and base.OnEnter is not called, so PlayerLandingState's own entry
		// steps do not run.
		target = t;

		target.PlayAnimation("Landing", true);

		target.SetRunningVelocity(UnityEngine.Vector2.zero);
		target.SetInputEnabled(false);
		target.SnapToGridVertically();

		//Process Player Running animation
		target.GetAnimator().ResetTrigger("Running");
		target.GetAnimator().SetBool("MovementPressed", false);
		AudioManager.Instance.ProcessDynamicSoundEffect ( DynamicAudioType.PLAYER_TOUCHGROUND, true, SurfaceType.NONE );
	}

	public override void OnUpdate()
	{
    }
}
