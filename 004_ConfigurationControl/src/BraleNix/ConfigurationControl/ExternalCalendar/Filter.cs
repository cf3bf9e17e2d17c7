/*
 * Maps a row of CONDITION_FILTERS to an index and a name through the DbTable and DbColumn
 * attributes.
 */
using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl.ExternalCalendar {

  [ DbTable("CONDITION_FILTERS") ]
  public class Filter {

    private int idIndex;
    private string name;

    public Filter() {
    }

    [ DbColumn("ID_INDEX") ]
    public int IdIndex {
      get { return idIndex; }
      set { idIndex = value; }
    }

    [ DbColumn("FLTA_NAME") ]
    public string Name {
      get { return name; }
      set { name = value; }
    }

  }

}
