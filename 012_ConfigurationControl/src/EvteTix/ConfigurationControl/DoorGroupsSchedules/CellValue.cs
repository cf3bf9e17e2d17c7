/*
 * A grid cell's checked state plus whether the cell may be edited; equality looks at the state
 * alone.
 */
namespace EvteTix.ConfigurationControl.DoorGroupsSchedules
{
/// <summary>
///   represent the value that is a cell in the grid
/// </summary>
    public class CellValue
    {
        /// <summary>
        ///   valor de la celda
        /// </summary>
        private bool _value;


        /// <summary>
        ///   Diferencia si es habilitada o no es habilitada la celda
        /// </summary>
        private bool _enabled;

        #region "Builder"
        /// <summary>
        /// Por defecto la celda es habilitada
        /// </summary>
        public CellValue()
        {
            // A new cell starts unchecked and editable.
            Value = false;
            Enabled = true;
        }


        public CellValue(bool value, bool enabled)
        {
            Value = value;
            Enabled = enabled;
        }

        #endregion

        #region "Properties"

        public bool Value
        {
            get { return _value; }

            set { _value = value; }
        }

        public bool Enabled
        {
            get { return _enabled; }

            set { _enabled = value; }
        }

        #endregion

        /// <summary>
        /// Only Value is compared, so (true, false) equals (true, true); Enabled never affects
        /// equality or hashing.
        /// </summary>
        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if ((obj == null) || GetType() != obj.GetType())
            {
                return false;
            }
            var item = (CellValue)obj;
            return (Value == item.Value);
        }


        public override int GetHashCode()
        {
            // Hashes Value alone, consistent with Equals ignoring Enabled.
            return Value.GetHashCode();
        }
    }
}
