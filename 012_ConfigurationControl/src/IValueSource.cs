/// <summary>
/// Supplies an IValueHolder through which its value can be read.
/// </summary>
internal interface IValueSource
{
    IValueHolder GetValueHolder();
}
