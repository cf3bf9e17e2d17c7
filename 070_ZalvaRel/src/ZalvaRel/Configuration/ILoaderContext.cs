/*
 * Context queried while loading: a GUID hash, class lookup, variant, an explicit flag and integer
 * lookup.
 */
using System;

namespace ZalvaRel.Configuration
{
  public interface ILoaderContext
  {
    Guid GetGuidHash();

    bool IsClassDefined(string className);

    int GetVariant();

    bool GetExplicit();

    string TryLoadIntegerValue(string nameOrValue);
  }
}
