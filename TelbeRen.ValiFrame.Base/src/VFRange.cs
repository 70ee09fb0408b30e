/*
 * Wraps a Range as a named parameter and walks its steps with one cursor, CurrentIndex, which
 * every navigation call and enumeration share. GetFirst and GetLast place the cursor at an end,
 * while GetNext and GetPrevious move it by one and compute the value through CalculateStep. The
 * VFValue and VFUncertainValue overloads copy the computed number into the passed object. Values
 * are spaced linearly or logarithmically between Start and End. The range converts to and from the
 * text form "start; end; steps; scale".
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base
{
    public class VFRange : VFParameter<Range>, IEnumerable<double>
    {
        public VFRange(string name, double start, double end, int numberOfSteps, ScaleType scale)
            : base(name, new Range(start, end, numberOfSteps, scale))
        { }

        public VFRange(string name)
            : base(name, new Range())
        { }

        /// <summary>
        /// Assigning a whole Range passes it through the copy constructor, which renormalises the
        /// step count. The single-field setters below write the stored struct directly and skip
        /// that step.
        /// </summary>
        public override Range Value
        {
            set
            {
                base.Value = new Range(value);
            }
        }

        public double Start
        {
            get { return Value.Start; }
            set { m_Value.Start = value; }
        }

        public double End
        {
            get { return Value.End; }
            set { m_Value.End = value; }
        }

        public int NumberOfSteps
        {
            get { return Value.NumberOfSteps; }
            set { m_Value.NumberOfSteps = value; }
        }

        public ScaleType Scale
        {
            get { return Value.Scale; }
            set { m_Value.Scale = value; }
        }

        private Int32 m_currentIndex = -1;        

        /// <summary>
        /// Always succeeds, even for a range with no steps, and puts the cursor at index 0 whatever
        /// its previous position.
        /// </summary>
        public Boolean GetFirst(out Double step)
        {
            step = -99;
            step = this.Value.Start;
            m_currentIndex = 0;
            return true;
        }

        public Boolean GetFirst(VFValue step)
        {
            Double d;

            if (!GetFirst(out d))
            {
                return false;
            }
            step.Value = d;
            return true;
        }

        public Boolean GetFirst(VFUncertainValue step)
        {
            Double d;

            if (!GetFirst(out d))
            {
                return false;
            }
            step.Value = d;
            return true;
        }

        /// <summary>
        /// The GetStep overloads are GetNext under another name and advance the cursor the same
        /// way.
        /// </summary>
        public Boolean GetStep(out Double step)
        {
            step = -99;
            Double d;
            if (!GetNext(out d))
            {
                return false;
            }
            step = d;
            return true;

        }

        public Boolean GetStep(VFValue step)
        {
            Double d;
            if (!GetNext(out d))
            {
                return false;
            }
            step.Value = d;
            return true;
        }

        public Boolean GetStep(VFUncertainValue step)
        {
            Double d;
            if (!GetNext(out d))
            {
                return false;
            }
            step.Value = d;
            return true;
        }

        /// <summary>
        /// The cursor is advanced before the bound check, and the CurrentIndex setter clamps it at
        /// NumberOfSteps. With 3 steps, the calls after GetFirst give indices 1 and 2, and every
        /// further call returns false.
        /// </summary>
        public Boolean GetNext(out Double step)
        {
            step = -99;

            if (this.NumberOfSteps < 0)
            {
                return false;
            }
            CurrentIndex++;
            if (CurrentIndex >= this.NumberOfSteps)
            {
                return false;
            }
            if (!CalculateStep(out step))
            {
                return false;
            }
            return true;
        }

        public Boolean GetNext(VFValue step)
        {
            Double d;

            if (!GetNext(out d))
            {
                return false;
            }
            step.Value = d;
            return true;
        }

        public Boolean GetNext(VFUncertainValue step)
        {
            Double d;

            if (!GetNext(out d))
            {
                return false;
            }
            step.Value = d;
            return true;
        }

        private Boolean GetLast(out object step)
        {
            step = null;
            if (this.NumberOfSteps <= 0)
            {
                return false;
            }
            if (this.NumberOfSteps > 1)
            {
                step = this.End;
            }
            else
            {
                step = this.Start;
            }
            CurrentIndex = (this.NumberOfSteps - 1);
            return true;
        }

        /// <summary>
        /// With one step the last value is Start, otherwise it is End. The cursor goes to
        /// NumberOfSteps - 1 so that GetPrevious continues from there.
        /// </summary>
        public Boolean GetLast(out Double step)
        {
            step = -99;
            if (this.NumberOfSteps < 1)
            {
                return false;
            }
            if (this.NumberOfSteps > 1)
            {
                step = this.End;
            }
            else
            {
                step = this.Start;
            }
            CurrentIndex = (this.NumberOfSteps - 1);
            return true;
        }

        public Boolean GetLast(VFValue step)
        {
            Double d;

            if (!GetLast(out d))
            {
                return false;
            }
            step.Value = d;
            return true;
        }

        public Boolean GetLast(VFUncertainValue step)
        {
            Double d;

            if (!GetLast(out d))
            {
                return false;
            }
            step.Value = d;
            return true;
        }

        /// <summary>
        /// A cursor already at -1 returns false at once. At index 0 the cursor moves to -1 and the
        /// call returns false, so walking backwards ends after index 0.
        /// </summary>
        public Boolean GetPrevious(out Double step)
        {
            step = -99;
            if ((this.NumberOfSteps < 1) || (this.CurrentIndex < 0))
            {
                return false;
            }
            CurrentIndex--;
            if (CurrentIndex < 0)
            {
                return false;
            }
            if (!CalculateStep(out step))
            {
                return false;
            }
            return true;
        }

        public Boolean GetPrevious(VFValue step)
        {
            Double d;

            if (!GetPrevious(out d))
            {
                return false;
            }
            step.Value = d;
            return true;
        }

        public Boolean GetPrevious(VFUncertainValue step)
        {
            Double d;

            if (!GetPrevious(out d))
            {
                return false;
            }
            step.Value = d;
            return true;
        }


        /// <summary>
        /// With fewer than two steps, every index yields Start. Linear spacing computes Start +
        /// (End - Start) / (NumberOfSteps - 1) * CurrentIndex, so 0 to 10 in 5 steps gives 5 at
        /// index 2. Logarithmic spacing interpolates the base-10 logarithms, so 1 to 100 in 3 steps
        /// gives 10 at index 1. It needs both ends above zero and otherwise returns false, which
        /// stops the walk.
        /// </summary>
        private Boolean CalculateStep(out Double step)
        {
            step = -99;

            // <2 Steps?
            if (this.NumberOfSteps < 2)
            {
                step = this.Value.Start;
                return true;
            }

            if (this.Scale == ScaleType.Linear)
            {
                step = (Value.Start + ((Double)(Value.End - Value.Start) / (Double)(Value.NumberOfSteps - 1)) * CurrentIndex);
            }

            else
            {
                if ((this.Value.Start <= 0) || (this.Value.End <= 0))
                {
                    return false;
                }
                step = (Math.Pow(10.0,
                    Math.Log10(this.Value.Start) +
                    ((Math.Log10(this.Value.End) - Math.Log10(this.Value.Start)) / (this.Value.NumberOfSteps - 1)) * this.CurrentIndex));
            }
            return true;
        }

        /// <summary>
        /// Clamped to the range -1 to NumberOfSteps, where -1 means before the first step and
        /// NumberOfSteps means past the last one.
        /// </summary>
        public Int32 CurrentIndex
        {
            get { return m_currentIndex; }
            set
            {
                if (value < -1)
                {
                    m_currentIndex = -1;
                    return;
                }
                if (value > this.NumberOfSteps)
                {
                    m_currentIndex = this.NumberOfSteps;
                    return;
                }
                m_currentIndex = value;
                return;
            }
        }

        public enum RangeDirectionE
        {
            Forwards,
            Backwards,
        }

        /// <summary>
        /// Chooses whether enumeration starts with GetFirst and GetNext or with GetLast and
        /// GetPrevious.
        /// </summary>
        public RangeDirectionE Direction { get; set; }

        protected override string ToString(Range value)
        {
            return value.Start.ToString() + "; " + value.End.ToString() + "; " + value.NumberOfSteps.ToString() + "; " + value.Scale.ToString();
        }

        /// <summary>
        /// Needs at least three ';'-separated parts, parsed with the current culture. Each field is
        /// written as soon as it parses, so a later failure leaves the earlier fields changed.
        /// Exactly four parts read the scale by its enum name, and any other count of three or more
        /// sets Linear.
        /// </summary>
        public override Boolean FromString(string str)
        {
            string[] args = str.Split(';');

            if (args.Length < 3)
            {
                return false;
            }

            if (Double.TryParse(args[0], out double parsedValue))
            {
                m_Value.Start = parsedValue;
            }
            else
            {
                return false;
            }

            if (Double.TryParse(args[1], out parsedValue))
            {
                m_Value.End = parsedValue;
            }
            else
            {
                return false;
            }

            if (Int32.TryParse(args[2], out int parsedValue2))
            {
                m_Value.NumberOfSteps = parsedValue2;
                // Parsed text does not pass through the constructor, so the step count is
                // normalised here; for example, "5;5;7" ends with one step.
                m_Value.ReadjustNumberOfStepsIfNecessary();
            }
            else
            {
                return false;
            }

            if (args.Length == 4)
            {
                try
                {
                    m_Value.Scale = (ScaleType)Enum.Parse(typeof(ScaleType), args[3]);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                m_Value.Scale = ScaleType.Linear;
            }
            return true;
        }

        /// <summary>
        /// The success flag from FromString is discarded, so callers that need it must call
        /// FromString directly.
        /// </summary>
        public void ParseStringValue (string str)
        {
            this.FromString(str);
        }

        /// <summary>
        /// Enumerates the steps of the range in the current direction.
        /// </summary>
        /// <returns>An enumerator over the steps of the range.</returns>
        public IEnumerator<double> GetEnumerator()
        {
            // Enumeration drives the shared cursor, so two enumerations, or navigation calls mixed
            // into one, move each other's position. Going forwards over 0 to 10 in 3 linear steps
            // yields 0, 5 and 10.
            double step = 0;

            // Get some initial object.
            bool valid = (Direction == RangeDirectionE.Forwards) ? GetFirst(out step) : GetLast(out step);

            // Enter the loop.
            while (valid)
            {
                // Return the result fo this iteration.
                yield return step;

                // Move the pointer for the next iteration.
                valid = (Direction == RangeDirectionE.Forwards) ? GetNext(out step) : GetPrevious(out step);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
