/*
 * A Windows Forms window whose constructor only runs the designer-generated InitializeComponent,
 * which applies its resources and name.
 */
using System.Windows.Forms;

namespace EvteTix.ConfigurationControl.ExternalCalendar
{
    public partial class ExternalCalendarForm : Form
    {

        /// <summary>
        /// ExternalCalendarForm Constructor.
        /// </summary>
        public ExternalCalendarForm()
        {
            InitializeComponent();
        }
    }
}
