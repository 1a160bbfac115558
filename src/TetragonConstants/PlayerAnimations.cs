namespace TetragonConstants
{
    /// <summary>
    /// Player Animator parameter names.
    /// </summary>
    public class PlayerAnimations
    {
        public const string DEATH = "Death";
    }
}
