/*
 * Plain struct pairing an element type with parameter and return types and nested item lists.
 */
using System;
using System.Collections.Generic;
using ZalvaRel.Configuration;

internal struct TypeMapping
{
    public Type elementType;
    public Type[] parameterTypes;
    public Type returnType;
    public List<List<ItemData>> itemLists;
}
