/*
 * Event payload that carries a WalkTestAction and an untyped parameter array; both can be replaced
 * after construction through setter methods, and the array is stored by reference rather than
 * copied.
 */
using System;
using Classic.Utilities.Common;

sealed class WalkTestEventArgs : EventArgs
{
    WalkTestAction action;
    object[] parameters;
    
    internal WalkTestEventArgs(WalkTestAction action, object[] parameters)
    {
        SetAction(action);
        SetParameters(parameters);
    }
    
    internal WalkTestAction GetAction()
    {
        return action;
    }
    
    internal void SetAction(WalkTestAction action)
    {
        this.action = action;
    }
    
    internal object[] GetParameters()
    {
        return parameters;
    }
    
    internal void SetParameters(object[] parameters)
    {
        this.parameters = parameters;
    }
}
