namespace GUIClient.Api
{
    /// <summary>
    /// Logs the operator in; false when the login is refused or cancelled.
    /// </summary>
    internal interface ILoginOperator
    {
        bool Login();
    }
}
