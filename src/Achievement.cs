/*
 * Lists the game's achievements with fixed integer values: the general ones run from 0 to 27, the
 * chapter ones start at 500, and NONE sits far above both. Because every member has an explicit
 * value, reordering the lines leaves the numbers unchanged, but editing a value changes what that
 * member converts to as an int.
 */
using UnityEngine;

public enum Achievement
{
    FIRST_RUN = 0,
    BLING_BLING = 1,
    BLING_BLING_BLING = 2,
    JANITOR = 3,
    SPRINTER = 4,
    STARPATH = 5,
    JOLLY_JUMPER = 6,
    AERIALIST = 7,
    APEMAN = 8,
    KING_OF_THE_JUNGLE = 9,
    POCKET_CHANGE = 10,
    LUNCH_MONEY = 11,
    SMALL_FORTUNE = 12,
    JACKPOT = 13,
    APPRENTICE_MINER = 14,
    ROOKIE_MINER = 15,
    JAY_MINER = 16,
    JUNIOR_MINER = 17,
    SENIOR_MINER = 18,
    MASTER_MINER = 19,
    SPACE_MINER = 20,
    BIG_SPENDER = 21,
    FULLY_CHARGED = 22,
    FULLY_PROTECTED = 23,
    FULLY_MULTIPLIED = 24,
    FULLY_BOOSTED = 25,
    NEW_CHARACTER2 = 26,
    NEW_CHARACTER3 = 27,

    /// <summary>
    /// Each chapter takes a block of six values in the same order, starting at 500 + 6 × (chapter −
    /// 1); for example chapter 4 starts at 518, so CHAPTER_4_EXPLORER is 518 + 4 = 522.
    /// </summary>
    CHAPTER_1_PASSED = 500,
    CHAPTER_1_SPEEDRUN = 501,
    CHAPTER_1_TOP_OILER = 502,
    CHAPTER_1_LOCKSMITH = 503,
    CHAPTER_1_EXPLORER = 504,
    CHAPTER_1_PERFECT = 505,

    CHAPTER_2_PASSED = 506,
    CHAPTER_2_SPEEDRUN = 507,
    CHAPTER_2_TOP_OILER = 508,
    CHAPTER_2_LOCKSMITH = 509,
    CHAPTER_2_EXPLORER = 510,
    CHAPTER_2_PERFECT = 511,

    CHAPTER_3_PASSED = 512,
    CHAPTER_3_SPEEDRUN = 513,
    CHAPTER_3_TOP_OILER = 514,
    CHAPTER_3_LOCKSMITH = 515,
    CHAPTER_3_EXPLORER = 516,
    CHAPTER_3_PERFECT = 517,

    CHAPTER_4_PASSED = 518,
    CHAPTER_4_SPEEDRUN = 519,
    CHAPTER_4_TOP_OILER = 520,
    CHAPTER_4_LOCKSMITH = 521,
    CHAPTER_4_EXPLORER = 522,
    CHAPTER_4_PERFECT = 523,

    CHAPTER_5_PASSED = 524,
    CHAPTER_5_SPEEDRUN = 525,
    CHAPTER_5_TOP_OILER = 526,
    CHAPTER_5_LOCKSMITH = 527,
    CHAPTER_5_EXPLORER = 528,
    CHAPTER_5_PERFECT = 529,

    CHAPTER_6_PASSED = 530,
    CHAPTER_6_SPEEDRUN = 531,
    CHAPTER_6_TOP_OILER = 532,
    CHAPTER_6_LOCKSMITH = 533,
    CHAPTER_6_EXPLORER = 534,
    CHAPTER_6_PERFECT = 535,

    /// <summary>
    /// Lies far beyond the last chapter value, 535, so no chapter block reaches it.
    /// </summary>
    NONE = 10000000

}
