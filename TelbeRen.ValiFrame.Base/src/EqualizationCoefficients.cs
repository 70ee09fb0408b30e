/*
 * Holds one three-tap FFE setting and converts it between three forms: signed floating-point taps,
 * unsigned step counts at a chosen resolution, and a pre-shoot/de-emphasis pair in dB. The factory
 * methods store the values of whichever numeric form they receive, plus a flag saying whether
 * these are step counts. Each To method converts from that stored form on demand.
 * Pre-shoot/de-emphasis input is turned into float taps at once. ToPreShootDeEmphasis always goes
 * through step counts at the default resolution, so its output is quantized.
 */
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// FFE class to store the equalization coefficients in different formats and support conversion between them
    /// </summary>
    public class EqualizationCoefficients 
    {
        #region Public Properties
        /// <summary>
        /// Default resolution for converting coefficients from float to uint
        /// (e.g. M8040A FFE resolution is 64 coefficient steps)
        /// </summary>
        public const uint DefaultCoefficientResolution = 64;
        #endregion

        #region Private Fields
        /// <summary>
        /// Depending on m_CoefficientsFromUint, these hold either signed float taps or unsigned
        /// step counts.
        /// </summary>
        private double m_PreCursor;
        private double m_Cursor;
        private double m_PostCursor;
        /// <summary>
        /// True when the three fields hold step counts; this decides how every To method reads
        /// them.
        /// </summary>
        private bool m_CoefficientsFromUint;
        #endregion

        #region Construction
        /// <summary>
        /// Create FFE coefficients from pre-shoot/de-emphasis (in dB)
        /// </summary>
        public static EqualizationCoefficients FromPreShootDeEmphasis(PreShootDeEmphasis preShootDeEmphasis)
        {
            var coefficientsFloat = PreShootDeEmphasisToCoefficientsFloat(
                preShootDeEmphasis.PreShoot,
                preShootDeEmphasis.DeEmphasis);
            // The dB values are converted to float taps here and are not kept.
            return new EqualizationCoefficients(coefficientsFloat, false);
        }

        /// <summary>
        /// Create FFE coefficients from pre-shoot/de-emphasis (in dB)
        /// </summary>
        public static EqualizationCoefficients FromPreShootDeEmphasis(double preShoot, double deEmphasis)
        {
            var coefficientsFloat = PreShootDeEmphasisToCoefficientsFloat(
                preShoot,
                deEmphasis);
            return new EqualizationCoefficients(coefficientsFloat, false);
        }

        /// <summary>
        /// Create FFE coefficients from floating point format (e.g. M8020A FFE coefficient format)
        /// </summary>
        public static EqualizationCoefficients FromCoefficientsFloat(CoefficientsFloat coefficients)
        {
            return new EqualizationCoefficients(coefficients, false);
        }

        /// <summary>
        /// Create FFE coefficients from floating point format (e.g. M8020A FFE coefficient format)
        /// </summary>
        public static EqualizationCoefficients FromCoefficientsFloat(double preCursor, double cursor, double postCursor)
        {
            return new EqualizationCoefficients(preCursor, cursor, postCursor, false);
        }
        
        /// <summary>
        /// Create FFE coefficients from uint format (e.g. M8040A FFE coefficient format)
        /// </summary>
        public static EqualizationCoefficients FromCoefficientsUInt(CoefficientsUInt coefficients)
        {
            // Step counts are stored as given in double fields, so ToCoefficientsUInt returns them
            // unchanged.
            return new EqualizationCoefficients(
                coefficients.PreCursor,
                coefficients.Cursor,
                coefficients.PostCursor,
                true);
        }

        /// <summary>
        /// Create FFE coefficients from uint format (e.g. M8040A FFE coefficient format)
        /// </summary>
        public static EqualizationCoefficients FromCoefficientsUInt(uint preCursor, uint cursor, uint postCursor)
        {
            return new EqualizationCoefficients(
                preCursor,
                cursor,
                postCursor,
                true);
        }

        private EqualizationCoefficients(double preCursor, double cursor, double postCursor, bool fromUint)
        {
            m_PreCursor = preCursor;
            m_Cursor = cursor;
            m_PostCursor = postCursor;
            m_CoefficientsFromUint = fromUint;
        }

        private EqualizationCoefficients(CoefficientsFloat coefficients, bool fromUint)
            : this(coefficients.PreCursor, coefficients.Cursor, coefficients.PostCursor, fromUint)
        {
        }
        #endregion

        #region Conversion
        /// <summary>
        /// For step input, the stored counts are returned and resolution is ignored. Float input is
        /// scaled by resolution and rounded so that the counts add up to it.
        /// </summary>
        public CoefficientsUInt ToCoefficientsUInt(uint resolution = DefaultCoefficientResolution)
        {
            if (m_CoefficientsFromUint)
            {
                return new CoefficientsUInt
                {
                    PreCursor = (uint)m_PreCursor,
                    Cursor = (uint)m_Cursor,
                    PostCursor = (uint)m_PostCursor
                };
            }
            else
            {
                return CoefficientsFloatToCoefficientsUInt(
                    m_PreCursor,
                    m_Cursor,
                    m_PostCursor,
                    resolution);
            }
        }

        public CoefficientsFloat ToCoefficientsFloat()
        {
            if (m_CoefficientsFromUint)
            {
                // Step counts become fractions of their total, with pre- and post-cursor negated.
                // For example, 6, 45 and 13 give -0.094, 0.703 and -0.203.
                var steps = m_PreCursor + m_Cursor + m_PostCursor;
                return new CoefficientsFloat
                {
                    PreCursor = -m_PreCursor / steps,
                    Cursor = m_Cursor / steps,
                    PostCursor = -m_PostCursor / steps
                };
            }
            return new CoefficientsFloat
            {
                PreCursor = m_PreCursor,
                Cursor = m_Cursor,
                PostCursor = m_PostCursor
            };
        }

        public PreShootDeEmphasis ToPreShootDeEmphasis()
        {
            // Quantizes through 64-step counts even when float taps were stored.
            return CoefficientsUIntToPreShootAndDeEmphasis(ToCoefficientsUInt(DefaultCoefficientResolution));
        }
        #endregion

        #region Static Private Methods
        private static CoefficientsUInt CoefficientsFloatToCoefficientsUInt(
                double preCursor, double cursor, double postCursor, uint resolution = DefaultCoefficientResolution)
        {
            // Pre- and post-cursor are negated so that all three scaled values are positive
            // magnitudes. For example, -0.1, 0.7 and -0.2 at 64 give 6.4, 44.8 and 12.8, which
            // round to 6, 45 and 13, totalling 64.
            var coefficients = new List<double> { resolution * -preCursor, resolution * cursor, resolution * -postCursor };
            // Math.Round rounds halves to even, for example 10.5 to 10.
            var rawCoefficients = coefficients.ConvertAll(coefficientFloat => ((uint)Math.Round(coefficientFloat)));
            // Difference between the target total and the rounded total; it is nonzero when the
            // rounding errors do not cancel.
            var missingElements = (int)resolution - (int)VFMath.Sum(rawCoefficients);

            if (missingElements != 0)
            {
                // Find the coefficient that we could change with the smallest error
                var minError = Double.MaxValue;
                int minIndexOfError = 0
                    ;
                for (int i = 0; i < coefficients.Count; i++)
                {
                    var difference = coefficients[i] - rawCoefficients[i];
                    // Measures how far the count would land from its exact scaled value if this
                    // tap absorbed the whole correction. Example: 6.6, 44.6 and 12.8 round to 7,
                    // 45 and 13, so missing is -1. Residues -0.4, -0.4 and -0.2 give errors 0.6,
                    // 0.6 and 0.8. Because of the strict <, the first tap wins: it becomes 5.6,
                    // rounds to 6, and the total is 64.
                    var error = Math.Abs(difference - missingElements);

                    if (error < minError)
                    {
                        minError = error;
                        minIndexOfError = i;
                    }
                }

                coefficients[minIndexOfError] += missingElements;
                rawCoefficients[minIndexOfError] = (uint)Math.Round(coefficients[minIndexOfError]);
            }
            var returnVal = new CoefficientsUInt
            {
                PreCursor = rawCoefficients[0],
                Cursor = rawCoefficients[1],
                PostCursor = rawCoefficients[2]
            };
            return returnVal;
        }

        private static CoefficientsFloat PreShootDeEmphasisToCoefficientsFloat(double preShoot, double deEmphasis)
        {           
            // Converts dB to a linear amplitude ratio; 3.5 dB gives about 1.496 and -6 dB about
            // 0.5.
            var preShootLinear = Math.Pow(10, preShoot / 20);
            var deEmphasisLinear = Math.Pow(10, deEmphasis / 20);
            // Example: pre-shoot 3.5 dB and de-emphasis -6 dB give a pre-cursor of about -0.10, a
            // post-cursor of about -0.20 and a cursor of about 0.70.
            var preCursor = -0.5 * ((deEmphasisLinear) * (preShootLinear - 1)) / ((deEmphasisLinear) * (preShootLinear - 1) + 1);
            var postCursor = 0.5 * (2 * preCursor + 1) * (deEmphasisLinear - 1);
            // Cursor is chosen so that |pre| + cursor + |post| = 1 whenever both outer taps are
            // negative.
            var cursor = 1 + preCursor + postCursor;

            return new CoefficientsFloat
            {
                PreCursor = preCursor,
                Cursor = cursor,
                PostCursor = postCursor
            };
        }

        private static PreShootDeEmphasis CoefficientsUIntToPreShootAndDeEmphasis(CoefficientsUInt coefficients)
        {           
            // Step counts are magnitudes, so pre and post are negated back to signed values;
            // negating a uint in C# yields a long, so the sign is kept. The ratios below do not
            // depend on scale, so the counts need no normalizing.
            return CoefficientsFloatToPreShootAndDeEmphasis(
                -coefficients.PreCursor,
                coefficients.Cursor,
                -coefficients.PostCursor);
        }

        /// <summary>
        /// With pre = -a and post = -b, pre-shoot is 20·log10((a + c - b)/(c - a - b)) and
        /// de-emphasis is 20·log10((c - a - b)/(c - a + b)). For example, counts 6, 45 and 13 give
        /// about 3.3 dB and -6.0 dB.
        /// </summary>
        public static PreShootDeEmphasis CoefficientsFloatToPreShootAndDeEmphasis(
            double preCursor, double cursor, double postCursor)
        {
            return new PreShootDeEmphasis
            {
                PreShoot = 20 * Math.Log10((-preCursor + cursor + postCursor) / (preCursor + cursor + postCursor)),
                DeEmphasis = 20 * Math.Log10((preCursor + cursor + postCursor) / (preCursor + cursor - postCursor))
            };
        }
        #endregion

    }
}
