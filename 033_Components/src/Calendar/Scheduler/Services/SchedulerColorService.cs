using System.Collections.Generic;
using System.Windows.Media;

namespace Components.Calendar.Scheduler.Services
{
    /// <summary>
    /// Gives each schedule index its own colour from a fixed palette, so a schedule keeps its
    /// colour in every view.
    /// </summary>
    internal sealed class SchedulerColorService : ISchedulerColorService
    {
        private static readonly Color[] Palette =
        {
            Color.FromRgb(0, 113, 255),
            Color.FromRgb(230, 126, 34),
            Color.FromRgb(39, 174, 96),
            Color.FromRgb(192, 57, 43),
            Color.FromRgb(142, 68, 173),
            Color.FromRgb(22, 160, 133),
            Color.FromRgb(241, 196, 15),
            Color.FromRgb(52, 73, 94),
            Color.FromRgb(211, 84, 0),
            Color.FromRgb(127, 140, 141),
        };

        private readonly Dictionary<int, Brush> brushes = new Dictionary<int, Brush>();

        public Brush GetColor(int index)
        {
            Brush brush;
            if (!brushes.TryGetValue(index, out brush))
            {
                var solidColorBrush = new SolidColorBrush(Palette[(index % Palette.Length + Palette.Length) % Palette.Length]);
                solidColorBrush.Freeze();
                brush = solidColorBrush;
                brushes[index] = brush;
            }
            return brush;
        }
    }
}
