/*
 * Declares a try-style lookup from an integer key to a string value.
 */
namespace ZENBEZA.PanelManager.Api
{
  public interface IPanelDefaultsMapping
  {
    bool TryGetValue(int key, out string value);
  }
}
