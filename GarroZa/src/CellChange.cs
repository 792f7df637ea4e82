/*
 * Records one cell's row, column, and its value before and after a change.
 */
namespace GarroZa
{
    public class CellChange
    {
        public int Row { get; set; }

        public int Column { get; set; }

        public object OldValue { get; set; }

        public object NewValue { get; set; }
    }
}
