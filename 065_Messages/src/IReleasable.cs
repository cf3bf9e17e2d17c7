/// <summary>
/// Declares a lone Dispose method, separate from System.IDisposable, so using statements won't
/// accept it.
/// </summary>
internal interface IReleasable
{
    void Dispose();
}
