/*
 * Extension helpers for lists, collections and arrays: random picks, an in-place shuffle,
 * duplicate removal, weighted and grouped index lookups, a circle-overlap test, bulk activation of
 * GameObjects and triggering a list of effects. Randomness comes from UnityEngine.Random through
 * the alias, so results follow Unity's shared random state. The methods are static and keep no
 * state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvaren.Systems.TriggerEffect;
using UnityEngine;
using Random = UnityEngine.Random;

public static class ListExtension {
   /// <summary>
   /// Random.Range with int bounds excludes the upper bound, so indices run from 0 to Count - 1.
   /// </summary>
   public static int RandomIndex(this ICollection t) {
      return Random.Range(0, t.Count);
   }

   public static void TriggerAll(this List<AbstractEffect> list, GameObject target) {
      for (int i = 0; i < list.Count; i++) {
         list[i].Trigger(target);
      }
   }

   /// <summary>
   /// Fisher–Yates shuffle: slot i takes a random element from i to the end, itself included, so an
   /// element may stay where it is.
   /// </summary>
   public static void Shuffle<T>(this List<T> list) {
      for (int i = 0; i < list.Count; i++) {
         int index1 = Random.Range(i, list.Count);
         T value1 = list[i];
         T value2 = list[index1];
         list[i] = value2;
         list[index1] = value1;
      }
   }

   public static void AddCastRange<T,Q>(this List<T> list, IEnumerable<Q> other) where Q : T{
      foreach (Q element in other) {
         list.Add(element);
      }
   }

   /// <summary>
   /// assumes List is ordered
   /// </summary>
   public static void RemoveDuplicates<T>(this List<T> list) {
      // Keeps the first copy of each value in its original position, and the loop bound is re-read
      // as the list shrinks. For example, [1, 2, 1, 2] becomes [1, 2, 2] at i = 0 and [1, 2] at i
      // = 1.
      for (int i = 0; i < list.Count - 1; i++) {
         // Removes every later copy of each value, so each value is kept once.
         int index = list.LastIndexOf(list[i]);
         while (index != i) {
            list.RemoveAt(index);
            index = list.LastIndexOf(list[i]);
         }
      }
   }

   public static float RandomValueFromRange(this List<Vector2> rangeList, bool useSignedRandom = true) {
      if (rangeList == null || rangeList.Count == 0) {
         Debug.Log("RangeList empty");
         return 0f;
      }
      
      // A single range is used directly, which gives what the general branch would give but skips
      // the random pick.
      if (rangeList.Count == 1) {
         if (useSignedRandom) {
            return rangeList[0].RandomSignedAmount();
         }
         return rangeList[0].Random();
      }

      var range = rangeList[Random.Range(0, rangeList.Count)];

      if (useSignedRandom) {
         return range.RandomSignedAmount();
      }
      
      return range.Random();
   }
   
   /// <summary>
   /// Each Vector3 is a circle, with x and y as the center and z as the radius, and so is
   /// positionRadius. Squared distance is compared with the squared radius sum, and touching
   /// counts: (0, 0, 1) against (2, 0, 1) gives 4 &gt;= 4, which is true.
   /// </summary>
   public static bool CircleCastImplicit2D(this List<Vector3> circleList, Vector3 positionRadius) {
      if (circleList == null || circleList.Count == 0) {
         return false;
      }

      for (int i = 0; i < circleList.Count; i++) {
         Vector3 circle = circleList[i];
         float radiusSum = circle.z + positionRadius.z;

         if (radiusSum * radiusSum >= new Vector2(circle.x - positionRadius.x, circle.y - positionRadius.y).sqrMagnitude) {
            return true;
         }
      }

      return false;
   }
   
   /// <summary>
   /// Returns 0 to count - 1 in order, so 3 gives [0, 1, 2]. Zero or a negative count gives an
   /// empty list.
   /// </summary>
   public static List<int> FillListWithInts(this int count) {
      List<int> indexList = new List<int>();
      for (int i = 0; i < count; i++) {
         indexList.Add(i);
      }

      return indexList;
   }
   
   public static void GameObjectSetActive(this List<GameObject> go, bool active) {
      for (int i = 0; i < go.Count; i++) {
         go[i].SetActive(active);
      }
   }

   public static void GameObjectSetActive(this GameObject[] go, bool active) {
      for (int i = 0; i < go.Length; i++) {
         // The array overload skips objects already in the requested state, while the list
         // overload calls SetActive on every object.
         if (go[i].activeSelf == active) {
            continue;
         }

         go[i].SetActive(active);
      }
   }

   /// <summary>
   /// Weighted roll: draws a number up to the sum of the weights, then walks the list subtracting
   /// each weight until the remainder fits. For [1, 3], a roll of 2.5 passes index 0, leaves 1.5,
   /// and returns 1. A total of zero or less falls back to a uniform index.
   /// </summary>
   public static int GetRelativeChanceRollIndex(this List<float> chances) {
      if (chances == null || chances.Count == 0) {
         Debug.LogError("Invalid list variable - null or empty, returning 0 index.");
         return 0;
      }

      float totalChance = 0f;
      for (int i = 0; i < chances.Count; i++) {
         totalChance += chances[i];
      }

      if (totalChance <= 0f) {
         return chances.RandomIndex();
      }

      float random = Random.Range(0f, totalChance);
      
      for (int i = 0; i < chances.Count; i++) {
         if (random <= chances[i]) {
            return i;
         }

         random  -= chances[i];
      }
      
      return chances.Count;
   }

   /// <summary>
   /// Index between 0 and sum of all amounts.
   /// </summary>
   /// <param name="amountList">e.g. 1 3 5</param>
   /// <param name="index">between 0 and 9 (sum of 1 3 5)</param>
   /// <param name="finalIndex">The final index result</param>
   /// <example>i.e. index = 0 => 0 (1st); 1 => 1 (2nd); 2 => 1 (2nd); 3 => 2 (3rd); 9 => 2(3rd) </example>
   public static int GetCollectionIndex(this List<int> amountList, int index, out int finalIndex) {
      // finalIndex is the offset inside the chosen group: for [1, 3, 5], index 2 leaves 1 after
      // the first group, giving group 1 at offset 1. Past the total, the result clamps to the last
      // slot of the last group: for index 9 the remaining 5 is not below 5, so finalIndex is 4 and
      // 2 is returned.
      for (int j = 0; j < amountList.Count; j++) {
         if (index < amountList[j]) {
            finalIndex = index;
            return j;
         }

         index -= amountList[j];
      }
      
      finalIndex = amountList[amountList.Count - 1] - 1;
      return amountList.Count - 1;
   }
}
