/*
 * Endless integer sequence from a linear congruential step: each MoveNext replaces the state with
 * state*multiplier+increment, reduced by modulus unless the modulus is zero. Current returns the
 * seed before the first MoveNext, MoveNext never returns false, and Reset is not supported.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class LinearCongruentialGenerator : IEnumerator<int>
{
    private readonly int modulus;
    private readonly int multiplier;
    private readonly int increment;
    private int state;

    internal LinearCongruentialGenerator() : this(0, 1013, 17, 1611489005)
    {
    }

    internal LinearCongruentialGenerator(int modulus, int multiplier, int increment, int seed)
    {
        this.modulus = modulus;
        this.multiplier = multiplier;
        this.increment = increment;
        state = seed;
    }

    public int Current
    {
        get
        {
            return state;
        }
    }

    object IEnumerator.Current
    {
        get
        {
            return Current;
        }
    }

    bool IEnumerator.MoveNext()
    {
        // The product is computed in long so it cannot overflow int; for example, modulus 10,
        // multiplier 3, increment 1 and state 4 give 13, then 3.
        long next = (long)state * multiplier + increment;
        state = (int)(modulus != 0 ? next % modulus : next);
        return true;
    }

    void IEnumerator.Reset()
    {
        throw new NotSupportedException();
    }

    void IDisposable.Dispose()
    {
    }
}
