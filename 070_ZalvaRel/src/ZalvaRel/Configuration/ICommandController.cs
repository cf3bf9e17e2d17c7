/*
 * A controller contract with Start, Stop and a Reconnect that takes a login.
 */
namespace ZalvaRel.Configuration
{
  public interface ICommandController
  {
    void Start();

    void Stop();

    void Reconnect(string login);
  }
}
