/*
 * Declares a try-style lookup from a group id string to a name id string.
 */
using System;

namespace ZENBEZA.PanelManager.Api
{
  public interface IImportTemplateIssueGroupNames
  {
    Boolean TryGetValue(String groupId, out String nameId);
  }
}
