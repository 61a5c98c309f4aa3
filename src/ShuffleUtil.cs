/*
 * Random shuffling and picking over lists and arrays, driven by UnityEngine.Random. Each shuffle
 * builds a new list by repeatedly removing a random element from a working list, and the extension
 * methods forward to the static ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ShuffleUtil{

	public static List<int> List (int start, int len){
		List<int> generatedList = new List<int> ();
		// For example, start 3 and len 4 give 3, 4, 5, 6 in random order, with each value exactly
		// once.
		List<int> tempList = Enumerable.Range (start, len).ToList ();

		int indexOfRemovedElem = 0;
		while (tempList.Count > 0) {
			// Integer Random.Range excludes the max, so the index stays inside the shrinking list.
			indexOfRemovedElem = UnityEngine.Random.Range (0, tempList.Count);
			generatedList.Add (tempList [indexOfRemovedElem]);
			tempList.RemoveAt(indexOfRemovedElem);
		}

		return generatedList;
	}

    public static List<E> Sort<E>(List<E> inputList)
    {
        List<E> sortedList = new List<E>();
        // Works on a copy, so the input list is left unchanged.
        List<E> tempList = new List<E>(inputList);

        while (tempList.Count > 0)
        {
            int indexOfRemovedElem = UnityEngine.Random.Range(0, tempList.Count);

            sortedList.Add(tempList[indexOfRemovedElem]);
            tempList.RemoveAt(indexOfRemovedElem);
        }

        return sortedList;
    }

    public static List<E> Range<E>(List<E> list, int count)
    {
        // A count larger than the list is clamped to its size; a negative count makes GetRange
        // throw.
        return Sort(list).GetRange(0, Math.Min(count, list.Count));
    }

    public static E Get<E>(List<E> list)
    {
        // An empty list throws, since Range(0, 0) returns 0.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static E RandomGet<E>(this List<E> list)
    {
        return Get(list);
    }

    public static List<E> RandomRange<E>(this List<E> list, int count)
    {
        return Range(list, count);
    }

    public static List<E> RandomClone<E>(this List<E> list)
    {
        return Sort(list);
    }

    public static E RandomGet<E>(this E[] array)
    {
        // An empty array throws, as in Get.
        return array[UnityEngine.Random.Range(0, array.Length)];
    }
}
