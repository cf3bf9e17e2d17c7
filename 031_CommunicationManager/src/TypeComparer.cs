/*
 * Compares two types by shape. By-ref, pointer and array types match only their own kind, arrays
 * also by rank, and are then compared by element type. Constructed generic types are reduced to
 * their generic definitions first. Null matches only null.
 */
using System;
using System.Runtime.CompilerServices;

internal static class TypeComparer
{
   public static bool AreSameType(Type first, Type second)
   {
      if (first == second)
      {
         return true;
      }
      if (first == null || second == null)
      {
         return false;
      }
      if (first.IsByRef)
      {
         if (!second.IsByRef)
         {
              return false;
         }
         return AreSameType(first.GetElementType(), second.GetElementType());
      }
      if (second.IsByRef)
      {
         return false;
      }
      else if (first.IsPointer)
      {
         if (!second.IsPointer)
         {
              return false;
         }
         return AreSameType(first.GetElementType(), second.GetElementType());
      }
      if (second.IsPointer)
      {
         return false;
      }
      if (first.IsArray)
      {
         if (!second.IsArray)
         {
              return false;
         }
         // For example, int[] against int[,] stops here because the ranks are 1 and 2.
         if (first.GetArrayRank() != second.GetArrayRank())
         {
               return false;
         }
         return AreSameType(first.GetElementType(), second.GetElementType());
      }
      if (second.IsArray)
      {
         return false;
      }
      // From here type arguments are ignored, so List<int> and List<string> both become List<> and
      // compare equal, as do List<int>[] and List<string>[].
      if (first.IsGenericType && !first.IsGenericTypeDefinition)
      {
         first = first.GetGenericTypeDefinition();
      }
      if (second.IsGenericType && !second.IsGenericTypeDefinition)
      {
         second = second.GetGenericTypeDefinition();
      }
      if (first == second)
      {
         return true;
      }
      return false;
   }
}
