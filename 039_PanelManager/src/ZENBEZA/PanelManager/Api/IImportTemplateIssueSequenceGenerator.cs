/*
 * Declares a generator whose Next call yields one 64-bit integer per request.
 */
using System;

namespace ZENBEZA.PanelManager.Api
{
  public interface IImportTemplateIssueSequenceGenerator
  {
    Int64 Next();
  }
}
