using System;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// A value with its unit and the uncertainty of the value, in the same unit.
	/// </summary>
	public class VFUncertainValue : VFValue
	{
		private static readonly Random s_Random = new Random();
		private double m_Uncertainty;

		public VFUncertainValue(double number, double uncertainty, UnitType unit)
			: base(number, unit)
		{
			m_Uncertainty = uncertainty;
		}

		public VFUncertainValue(string name, double number, double uncertainty)
			: this(name, number, uncertainty, UnitType.NoUnit)
		{
		}

		public VFUncertainValue(string name, double number, double uncertainty, UnitType unit)
			: base(name, number, unit)
		{
			m_Uncertainty = uncertainty;
		}

		public double Uncertainty
		{
			get { return m_Uncertainty; }
			set { m_Uncertainty = value; }
		}

		/// <summary>
		/// Adds normally distributed noise to the value, with the uncertainty as standard deviation.
		/// </summary>
		public void ApplyGaussianDistribution()
		{
			double u1, u2;
			lock (s_Random)
			{
				u1 = 1.0 - s_Random.NextDouble();
				u2 = s_Random.NextDouble();
			}
			Value += m_Uncertainty * Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2);
		}

		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);
			((VFUncertainValue)obj).Uncertainty = Uncertainty;
		}
	}
}
