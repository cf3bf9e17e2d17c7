/*
 * Fills an array from the field handle's initial data with RuntimeHelpers.InitializeArray, reading
 * the field's metadata token first when ep.aqu() is true.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static class ArrayInitializer
{
	public static void InitializeArrayFromField(Array array, RuntimeFieldHandle fieldHandle)
	{
		if (ep.aqu())
		{
			_ = FieldInfo.GetFieldFromHandle(fieldHandle).MetadataToken;
		}
		RuntimeHelpers.InitializeArray(array, fieldHandle);
	}
}
