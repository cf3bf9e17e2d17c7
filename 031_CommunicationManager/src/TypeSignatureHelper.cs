/*
 * Takes CLR types apart and rebuilds them. Element layers are peeled off, and array, by-ref and
 * pointer layers are recorded as a stack, either from a Type or from the suffixes of a type name.
 * ApplyTypeModifiers replays such a stack onto a base type. Both builders push the outermost layer
 * first, so popping rebuilds the original order. GetTypeCode maps a type to a number from a fixed
 * table, with fallbacks for other types.
 */
#nullable enable
#pragma warning disable CS8669

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using ProtoBuf.Meta;

// ReSharper disable All

// ReSharper disable CheckNamespace, ConvertIfStatementToNullCoalescingExpression

// ReSharper disable ConvertToPrimaryConstructor, RedundantNameQualifier
// ReSharper disable UseSymbolAlias
internal static class TypeSignatureHelper {

    public static readonly Type
        ObjectType = typeof(object),
        ValueTypeType = typeof(ValueType),
        EnumType = typeof(Enum),
        NullableTypeDefinition = typeof(Nullable<>);
    public static readonly Assembly CurrentAssembly = typeof(TypeSignatureHelper).Assembly;

    /// <summary>
    /// Only closed constructions such as Nullable&lt;int&gt; match; the open Nullable&lt;&gt;
    /// returns false.
    /// </summary>
    public static bool IsNullableType(
        Type type
    ) => type.IsGenericType && !type.IsGenericTypeDefinition
        && (object?)type.GetGenericTypeDefinition() == (object)NullableTypeDefinition;

    /// <summary>
    /// Strips every element layer, so Int32[,][]&amp; yields Int32.
    /// </summary>
    public static Type GetRootElementType(
        Type type
    ) {
        while (type.HasElementType) {
            type = type.GetElementType()!;
        }

        return type;
    }

    /// <summary>
    /// Strips at most one layer and only a by-ref or pointer one: Int32[]&amp; gives Int32[], while
    /// Int32[] is returned unchanged.
    /// </summary>
    public static Type UnwrapElementType(
        Type type
    ) {
        if (type.HasElementType && !type.IsArray) {
            type = type.GetElementType()!;
        }

        return type;
    }

    /// <summary>
    /// Codes used: First 0 is an array with its rank in Second, 1 is by-ref and 2 is pointer.
    /// Int32[,][]&amp; pushes by-ref, then rank 1, then rank 2, and stops at Int32.
    /// </summary>
    public static Stack<TypeModifier> BuildTypeModifiers(
        Type type
    ) {
        Stack<TypeModifier> modifiers = new();
        Type current = type;

        // Drill down through multi-dimensional arrays and singular arrays.
        while (true) {
            if (current.IsArray) {
                modifiers.Push(new() { First = 0, Second = current.GetArrayRank() });
            } else if (current.IsByRef) {
                modifiers.Push(new() { First = 1 });
            } else if (current.IsPointer) {
                modifiers.Push(new() { First = 2 });
            } else {
                break;
            }

            current = current.GetElementType()!;
        }

        return modifiers;
    }

    /// <summary>
    /// Works from the end of the name, so it pushes the outermost modifier first, like
    /// BuildTypeModifiers; the order of the four checks decides which suffix wins.
    /// </summary>
    public static Stack<TypeModifier> ParseTypeModifiers(
        string typeName
    ) {
        string remaining = typeName;
        Stack<TypeModifier> modifiers = new();

        // Drill down through multi-dimensional arrays and singular arrays.
        while (true) {
            if (
                remaining.EndsWith(StringLookup.GetString(282941007), StringComparison.Ordinal)
            ) {
                modifiers.Push(new() { First = 1 });
                remaining = remaining.Substring(0, remaining.Length - 1);
            } else if (
                remaining.EndsWith(StringLookup.GetString(282941047), StringComparison.Ordinal)
            ) {
                modifiers.Push(new() { First = 2 });
                remaining = remaining.Substring(0, remaining.Length - 1);
            } else if (
                remaining.EndsWith(StringLookup.GetString(282941055), StringComparison.Ordinal)
            ) {
                modifiers.Push(new() { First = 0, Second = 1 });
                remaining = remaining.Substring(0, remaining.Length - 2);
            } else if (
                remaining.EndsWith(StringLookup.GetString(282941030), StringComparison.Ordinal)
            ) {
                // Scanning left from just before the last character, each comma adds one to the
                // rank until '[' is found. If the earlier part ends in "Foo[,," the rank is 3 and
                // "Foo" remains.
                int rank = 1;
                int openIndex = -1;
                for (int index = remaining.Length - 2; index >= 0; index--) {
                    switch (remaining[index]) {
                        case ',':
                            ++rank;
                            break;
                        case '[':
                            openIndex = index;
                            index = -1;
                            break;
                        default:
                            // Any other character, or reaching the start without '[', rejects the
                            // name.
                            throw new InvalidOperationException(
                                StringLookup.GetString(282941033)
                            );
                    }
                }

                if (openIndex < 0) {
                    throw new InvalidOperationException(
                        StringLookup.GetString(282941343)
                    );
                }

                remaining = remaining.Substring(0, openIndex);
                modifiers.Push(new() { First = 0, Second = rank });
            } else {
                break;
            }
        }

        return modifiers;
    }

    /// <summary>
    /// Pops the innermost layer first: from the stack for Int32[,][]&amp; and the base Int32 it
    /// builds Int32[,], then Int32[,][], then the by-ref type.
    /// </summary>
    public static Type ApplyTypeModifiers(
        Type type,
        Stack<TypeModifier> modifiers
    ) {
        Type result = type;
        while (modifiers.Count > 0) {
            TypeModifier modifier = modifiers.Pop();

            switch (modifier.First) {
                case 0:
                    // Rank 1 always rebuilds as a zero-based vector through MakeArrayType() rather
                    // than MakeArrayType(1).
                    if (modifier.Second == 1) {
                        result = result.MakeArrayType();
                    } else {
                        result = result.MakeArrayType(modifier.Second);
                    }

                    break;
                case 1:
                    result = result.MakeByRefType();
                    break;
                case 2:
                    result = result.MakePointerType();
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Table matches win first, so string gets its own code even though it is a class. Next, int?
    /// is a value type, not an enum, and nullable, so it gets 4, while a plain struct gets 18.
    /// </summary>
    public static int GetTypeCode(
        Type type
    ) {
        if (PrimitiveTypeCodes.TypeCodes.TryGetValue(type, out int code))
            return code;

        if (type.IsArray)
            return 13;

        if (type.IsValueType)
            return type.IsSubclassOf(EnumType) ? 21
            : IsNullableType(type) ? 4
            : 18;

        // Classes, interfaces, pointers and by-ref types outside the table get 0.
        return 0;
    }

    private static class PrimitiveTypeCodes {
        /// <summary>
        /// Keyed by exact Type, so enums never match their underlying type; nint and nuint are
        /// IntPtr and UIntPtr.
        /// </summary>
        public static readonly Dictionary<Type, int> TypeCodes = new() {
            { typeof(object), 11 },
            { typeof(byte), 7 },
            { typeof(sbyte), 1 },
            { typeof(short), 5 },
            { typeof(int), 10 },
            { typeof(long), 22 },
            { typeof(ushort), 15 },
            { typeof(uint), 24 },
            { typeof(ulong), 14 },
            { typeof(nint), 26 },
            { typeof(nuint), 3 },
            { typeof(float), 16 },
            { typeof(double), 17 },
            { typeof(bool), 19 },
            { typeof(char), 8 },
            { typeof(string), 6 },
        };
    }
}
