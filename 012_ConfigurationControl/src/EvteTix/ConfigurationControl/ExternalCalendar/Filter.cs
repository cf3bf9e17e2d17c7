using ZalvaRel.Configuration;

namespace EvteTix.ConfigurationControl.ExternalCalendar
{
    /// <summary>
    /// Maps one row of CONDITION_FILTERS; the mapper fills it through the parameterless constructor
    /// and the property setters.
    /// </summary>
    [DbTable("CONDITION_FILTERS")]
    public class Filter
    {
        private int id;
        private string name;

        public Filter()
        {            
        }

        /// <summary>
        /// Identifier: corresponding to the table CONDITION_FILTERS
        /// </summary>
        [DbColumn("ID_INDEX")]
        public int IdIndex
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Name of the filter (it could be NORMAL_FILTER, or SPECIAL_FILTER)
        /// </summary>
        [DbColumn("FLTA_NAME")]
        public string Name
        {
            // Returned as stored; may be null when the column is empty.
            get { return name; }
            set { name = value; }
        }
    }

}
