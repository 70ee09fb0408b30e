/*
 * Builds a one-dimensional number array from IVFRange sources, either appending their steps in
 * order or inserting each step at its sorted position. Every step object read from a range is cast
 * to double, so ranges must yield boxed doubles.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    public class VFRangeContainer : VFNumberArray1D, IVFRange
    {
        public VFRangeContainer(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Reads GetFirst and then GetNext until GetNext returns false. A range whose GetFirst
        /// fails adds nothing.
        /// </summary>
        public void AppendRange(IVFRange range)
        {
            Object step;
            if (range.GetFirst(out step))
            {
                Add((Double)step);
                while (range.GetNext(out step))
                {
                    Add((Double)step);
                }
            }
        }

        public void InsertRangeAscending(IVFRange range)
        {
            Object step;
            if (range.GetFirst(out step))
            {
                this.InsertAscending((double)step);
                while (range.GetNext(out step))
                {
                    InsertAscending((double)step);
                }
            }
        }

        public void InsertRangeDescending(IVFRange range)
        {
            Object step;
            if (range.GetFirst(out step))
            {
                this.InsertDescending((double)step);
                while (range.GetNext(out step))
                {
                    InsertDescending((double)step);
                }
            }
        }

        /// <summary>
        /// Inserts before the first element greater than number, so equal values go after existing
        /// ones; for example, 3 inserted into [1, 3, 5] lands at index 2. With no greater element,
        /// or with an empty array, it appends. The order is kept only if the array is already
        /// ascending.
        /// </summary>
        public void InsertAscending(Double number)
        {
            int index = this.Count;
            for (int i = 0; i < this.Count; i++)
            {
                if (this.Get(i) > number)
                {
                    index = i;
                    break;
                }

            }
            if (index < this.Count)
            {
                this.Insert(index, number);
                return;
            }
            this.Add(number);
        }

        /// <summary>
        /// Mirrors InsertAscending but stops at the first smaller element, so equal values again go
        /// after existing ones.
        /// </summary>
        public void InsertDescending(Double number)
        {
            int index = this.Count;
            for (int i = 0; i < this.Count; i++)
            {
                if (this.Get(i) < number)
                {
                    index = i;
                    break;
                }

            }
            if (index < this.Count)
            {
                this.Insert(index, number);
                return;
            }
            this.Add(number);
        }
    }
}
