/*
 * Adds chainable helpers: one copies a sequence into a given list, the other runs an action on
 * each element.
 */
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Extensions;

public static class CollectionExtensions
{
    public static List<T> AppendTo<T>(this IEnumerable<T> data, List<T> appendTo)
    {
        appendTo.AddRange(data);
        return appendTo;
    }

    public static IEnumerable<T> ForEach<T>(this IEnumerable<T> data, Action<T> action)
    {
        foreach (var i in data)
        {
            action(i);
        }

        // Returns the input sequence itself, so a deferred query runs again if enumerated later.
        return data;
    }
}
