/*
 * Maps a row of SCHE_SPECIALDAYS to the special day's own id, a panel id, an index and a name,
 * each bound to its column by attribute.
 */
using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl.ExternalCalendar {

  [ DbTable("SCHE_SPECIALDAYS") ]
  public class ScheSpecialDay {

    private int idSpecialDay;
    private int idPanel;
    private int idIndex;
    private string name;

    public ScheSpecialDay() {
    }

    /// <summary>
    /// The only member marked DbPrimaryKey, so this id identifies the row.
    /// </summary>
    [ DbColumn("ID_SPECIALDAY"), DbPrimaryKey ]
    public int IdSpecialDay {
      get { return idSpecialDay; }
      set { idSpecialDay = value; }
    }

    [ DbColumn("ID_PANEL") ]
    public int IdPanel {
      get { return idPanel; }
      set { idPanel = value; }
    }

    [ DbColumn("ID_INDEX") ]
    public int IdIndex {
      get { return idIndex; }
      set { idIndex = value; }
    }

    [ DbColumn("SPECIALDAY_NAME") ]
    public string Name {
      get { return name; }
      set { name = value; }
    }

  }

}
