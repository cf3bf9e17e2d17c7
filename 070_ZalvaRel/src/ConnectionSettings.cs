/// <summary>
/// Holds the host, port and credentials for one connection.
/// </summary>
internal struct ConnectionSettings
{
  internal string Host;
  internal int Port;
  internal string UserName;
  internal string Password;
}
