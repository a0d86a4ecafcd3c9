using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's seeded random numbers: two streams from one seed. Controlled rolls decide the game
/// (events, targets, outcomes); cosmetic rolls only change looks (positions, animations, sounds),
/// so however many of those a frame takes, the controlled sequence stays the same. Rolls without
/// a suffix are controlled. The serialized fields are the whole state, so a save (RandomData)
/// brings back the very rolls that would have come.
/// </summary>
[Serializable]
public class CRandom
{
    private static CRandom instance;

    public static CRandom I
    {
        get
        {
            if (instance == null)
            {
                instance = new CRandom();
                instance.SetSeed(Environment.TickCount & int.MaxValue);
            }
            return instance;
        }
    }

    [SerializeField, JsonProperty]
    private int seed;

    [SerializeField, JsonProperty]
    private int callCount;

    [SerializeField, JsonProperty]
    private int[] controlledState = new int[4];

    [SerializeField, JsonProperty]
    private int[] cosmeticState = new int[4];

    /// <summary>
    /// The seed both streams started from. Setting it starts both streams over.
    /// </summary>
    [JsonIgnore]
    public int Seed
    {
        get { return seed; }
        set { SetSeed(value); }
    }

    /// <summary>
    /// Controlled rolls taken since the seed was set.
    /// </summary>
    [JsonIgnore]
    public int CallCount
    {
        get { return callCount; }
    }

    private void SetSeed(int newSeed)
    {
        seed = newSeed;
        callCount = 0;
        controlledState = InitState(newSeed, 0x6A09E667u);
        cosmeticState = InitState(newSeed, 0xBB67AE85u);
    }

    #region Controlled

    public float Float()
    {
        return (float)NextControlled();
    }

    public float Float(float min, float max)
    {
        return min + (max - min) * (float)NextControlled();
    }

    /// <summary>
    /// An int in [0, max).
    /// </summary>
    public int Int(int max)
    {
        return Range(NextControlled(), 0, max);
    }

    /// <summary>
    /// An int in [min, max); min when the range is empty.
    /// </summary>
    public int Int(int min, int max)
    {
        return Range(NextControlled(), min, max);
    }

    public int IntControlled(int min, int max)
    {
        return Int(min, max);
    }

    /// <summary>
    /// True with the given chance (0 never, 1 always).
    /// </summary>
    public bool RollControlled(float chance)
    {
        return NextControlled() < chance;
    }

    #endregion

    #region Cosmetic

    public float FloatCosmetic()
    {
        return (float)NextCosmetic();
    }

    public float FloatCosmetic(float min, float max)
    {
        return min + (max - min) * (float)NextCosmetic();
    }

    public int IntCosmetic(int max)
    {
        return Range(NextCosmetic(), 0, max);
    }

    public int IntCosmetic(int min, int max)
    {
        return Range(NextCosmetic(), min, max);
    }

    public bool RollCosmetic(float chance)
    {
        return NextCosmetic() < chance;
    }

    #endregion

    private double NextControlled()
    {
        callCount++;
        return Next(controlledState);
    }

    private double NextCosmetic()
    {
        return Next(cosmeticState);
    }

    private static int Range(double t, int min, int max)
    {
        if (max <= min)
        {
            return min;
        }
        long span = (long)max - min;
        long offset = (long)(t * span);
        return (int)(min + Math.Min(offset, span - 1));
    }

    /// <summary>
    /// xorshift128 over the four words of the state; a double in [0, 1).
    /// </summary>
    private static double Next(int[] state)
    {
        uint x = (uint)state[0];
        uint w = (uint)state[3];
        uint t = x ^ (x << 11);
        state[0] = state[1];
        state[1] = state[2];
        state[2] = (int)w;
        w = w ^ (w >> 19) ^ t ^ (t >> 8);
        state[3] = (int)w;
        return w / 4294967296.0;
    }

    /// <summary>
    /// Spreads the seed over four words (splitmix32 style), different for each stream and never
    /// all zero.
    /// </summary>
    private static int[] InitState(int seed, uint stream)
    {
        int[] state = new int[4];
        uint z = (uint)seed ^ stream;
        for (int i = 0; i < 4; i++)
        {
            z += 0x9E3779B9u;
            uint v = z;
            v = (v ^ (v >> 16)) * 0x85EBCA6Bu;
            v = (v ^ (v >> 13)) * 0xC2B2AE35u;
            v ^= v >> 16;
            state[i] = (int)(v == 0 ? 1u : v);
        }
        return state;
    }
}
