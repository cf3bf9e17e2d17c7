/*
 * Names a callback signature taking no arguments and returning nothing.
 */
namespace Classic.Utilities
{
    public delegate void StartDelegate();
}
