// Stand-in for the array types of the MATLAB Runtime's MWArray library (not available here).
// Only the members that SAS3RxCalibration and Sas3EyeOpeningScriptStandalone call. The arrays hold
// the values given to them, indexed 1-based (row, column) as MATLAB does; ToString prints them in
// MATLAB notation so that the MWMCR stand-in can report the arguments of a call.
using System;
using System.Globalization;
using System.Linq;

namespace MathWorks.MATLAB.NET.Arrays
{
    public abstract class MWArray
    {
        protected readonly int rows, columns;

        protected MWArray(int rows, int columns)
        {
            this.rows = rows;
            this.columns = columns;
        }

        // Column-major position of the 1-based element (row, column).
        protected int Offset(int row, int column)
        {
            if (row < 1 || row > rows || column < 1 || column > columns)
                throw new IndexOutOfRangeException($"Index ({row},{column}) exceeds array dimensions {rows}x{columns}.");
            return (column - 1) * rows + (row - 1);
        }

        // "[a b; c d]" (or the lone element when the array is 1x1) from the elements' texts.
        protected string Format(Func<int, string> element, string open, string close)
        {
            if (rows * columns == 1) return element(0);
            var lines = Enumerable.Range(1, rows).Select(r =>
                string.Join(" ", Enumerable.Range(1, columns).Select(c => element(Offset(r, c)))));
            return open + string.Join("; ", lines) + close;
        }
    }

    public class MWCharArray : MWArray
    {
        private readonly string text;

        public MWCharArray(string text) : base(1, text.Length)
        {
            this.text = text;
        }

        public override string ToString() => "'" + text.Replace("'", "''") + "'";
    }

    public class MWNumericArray : MWArray
    {
        private readonly double[] values;

        public MWNumericArray(int rows, int columns) : base(rows, columns)
        {
            values = new double[rows * columns];
        }

        public MWNumericArray(double value) : base(1, 1)
        {
            values = new[] { value };
        }

        // Stores the first element of the given array at (row, column).
        public MWNumericArray this[int row, int column]
        {
            set { values[Offset(row, column)] = value.values[0]; }
        }

        public override string ToString()
            => Format(i => values[i].ToString("R", CultureInfo.InvariantCulture), "[", "]");
    }

    public class MWCellArray : MWArray
    {
        private readonly MWArray[] cells;

        public MWCellArray(int rows, int columns) : base(rows, columns)
        {
            cells = new MWArray[rows * columns];
        }

        public MWArray this[int row, int column]
        {
            set { cells[Offset(row, column)] = value; }
        }

        // A cell array prints in braces even when it holds one cell; an unset cell prints as [].
        public override string ToString()
            => rows * columns == 1 ? "{" + (cells[0]?.ToString() ?? "[]") + "}"
                                   : Format(i => cells[i]?.ToString() ?? "[]", "{", "}");
    }
}
