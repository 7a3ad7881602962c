/*
 * Lists the movement modes, with None first so it is the enum's default value.
 */
namespace PlayerMovement_Enum
{
    // The scout's movement modes.
    public enum MovementMode
    {
        None,
        Default,
        Walking,
        Scurrying,
        Sneaking,
        Balancing,
        Sidling,
        Scrambling
    }
}
