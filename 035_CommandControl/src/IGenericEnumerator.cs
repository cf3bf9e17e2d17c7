/*
 * Defines a method-based enumeration protocol: sources create cursors with MoveNext, Current and
 * Reset, and the typed cursor adds a typed Current and Dispose.
 */
using System;

interface IGenericEnumerator<T0> : IEnumeratorCore,IDisposing{[System.Runtime.CompilerServices.SpecialName]T0 Current();}
interface IErrorHolder{Exception LastException();void ClearError();}

interface IEnumerableSource {
    IEnumeratorCore CreateEnumerator();
}

interface IEnumeratorCore {
    bool MoveNext();
    object Current();
    void Reset();
}
interface IDisposing{void Dispose();}
