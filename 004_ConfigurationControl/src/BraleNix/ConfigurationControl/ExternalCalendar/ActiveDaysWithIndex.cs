/*
 * Row shape with an index, a day number and a recurring flag, each tied to a column by DbColumn.
 * The class itself carries no DbTable attribute.
 */
using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl.ExternalCalendar {

  public class ActiveDaysWithIndex {

    private int idIndex;
    private int activeDay;
    private bool recurring;

    public ActiveDaysWithIndex() {
    }

    [ DbColumn("ID_INDEX") ]
    public int IdIndex {
      get { return idIndex; }
      set { idIndex = value; }
    }

    [ DbColumn("ACTIVEDAY") ]
    public int ActiveDay {
      get { return activeDay; }
      set { activeDay = value; }
    }

    [ DbColumn("RECURRING") ]
    public bool Recurring {
      get { return recurring; }
      set { recurring = value; }
    }

  }

}
