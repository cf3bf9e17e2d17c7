/*
 * Maps an integer index to a brush for scheduler display.
 */
using System.Windows.Media;

namespace Components.Calendar.Scheduler.Services
{
    public interface ISchedulerColorService
    {
        Brush GetColor(int index);
    }
}
