/*
 * Shared enums for game state and content: board zones, bear and troll head frames, spawnable and
 * main switch states, difficulty, grades, and the floating text types that AnimText switches on.
 */
namespace valdaria
{
    public enum Zone
    {
        NORTH = 0,
        EAST,
        SOUTH,
        WEST,

        /// <summary>
        /// Sentinel equal to the number of zones, 4, usable as an array size or loop bound.
        /// </summary>
        NB_ZONES
    };

    // --- Bear heads
    public enum BearHead
    {
        /// <summary>
        /// -1 marks no head, so valid frames start at 0 and COUNT equals the number of frames.
        /// </summary>
        NONE = -1,

        NORMAL = 0,
        STARVING,
        EAT2,
        EAT1,
        EAT3,
        SLAPPED,
        MISSED,
        SPEEDY,
        TURNING,
        LOST_STARVING,
        LOST,
        MISSED_SPEEDY,
        EAT2_SPEEDY,
        EAT1_SPEEDY,
        EAT3_SPEEDY,
        SLAPPED_SPEEDY,

        COUNT
    };

    // --- Troll heads
    public enum TrollHead
    {
        NONE = -1,
        NORMAL = 0,
        DISGUISE,
        ANGRY,
        ANGRY_ARMORED,
        KING,
        EAT1,
        EAT2,
        SLAP_NORMAL,
        SLAP_DISGUISE,
        SLAP_ANGRY,
        SLAP_ANGRY_ARMORED,
        SLAP_KING,
        COUNT
    };

    // --- Spawnable states
    public enum SpawnableState
    {
        NOT_BORN = 0,
        SPAWN_IN,
        VISIBLE,
        SPAWN_OUT,

        EATING,
        DEAD,
        MISSED,
        TROLL_SLAPPED
    }

    // --- Main Switch states
    public enum MSState
    {
        IN = 0,
        ON,
        OUT,
        OFF
    };

    // --- Difficulty level
    public enum Difficulty
    {
        NORMAL = 0,
        HARD,

        /// <summary>
        /// Equals 2; Rankings uses it as its number of score tables and casts each table id back to
        /// Difficulty.
        /// </summary>
        NB_DIF
    }

    // --- Grade awarded
    public enum Grade
    {
        A_PLUS_PLUS = 0,
        A_PLUS,
        A,
        B,
        C,
        D,
        F,

        COUNT
    }

    // --- Types of texts that go up
    public enum EAnimTextType
    {
        /// <summary>
        /// Values are matched in AnimText._Init to choose a lifetime, curves and color.
        /// </summary>
        NICE_SHOT = 0,
        STANDARD,
        READY,
        PTSBONUS,
        SMALL_POINTS,
        TIME_BONUS,
        FEED_BEAR,
        MISS_BEAR,
        FEED_TROLL,
        SLAP_BEAR,
        SLAP_TROLL,
        BAD_SLAP
    }
}
