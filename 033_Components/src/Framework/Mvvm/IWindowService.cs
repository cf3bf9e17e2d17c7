/*
 * Builds a window controller for a screen type.
 */
using System;

namespace Components.Framework.Mvvm
{
    public interface IWindowService
    {
        IScreenController BuildWindow(Type screenType);
    }
}
