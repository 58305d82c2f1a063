/*
 * Compares sequences element by element in order. The hash skips null elements and folds each
 * remaining hash as 23*a+b from 17, so [1,2] gives 9018.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class IEnumerableComparer<T> : IEqualityComparer<IEnumerable<T>>
{
    public bool Equals(IEnumerable<T> x, IEnumerable<T> y)
    {
        return x == y || (x != null && y != null && x.SequenceEqual(y));
    }

    public int GetHashCode(IEnumerable<T> obj)
    {
        return obj.Where(e => e != null).Select(e => e.GetHashCode()).Aggregate(17, (a, b) => 23 * a + b);
    }
}
