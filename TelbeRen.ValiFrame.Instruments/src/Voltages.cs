/*
 * Holds output level sets as serializable value structs. Each setter writes one set of values to
 * every part: SetDphyLevels copies each level into both the p and n fields, and CPHYLevels fans
 * one CPHYLineLevels value out to LineA, LineB and LineC.
 */
using System;


namespace TelbeRen.ValiFrame.Instruments
{
	[Serializable]
	public struct DPhyLevels
	{
		public double V_OHp;
		public double V_OLp;
		public double V_ODp;
		public double V_CMTXp;

		public double V_OHn;
		public double V_OLn;
		public double V_ODn;
		public double V_CMTXn;

		/// <summary>
		/// SetDphyLevels does not touch this field, so it keeps its own value.
		/// </summary>
		public double DeemphasisInDB;

		public void SetDphyLevels(double vOL, double vOH, double vOD, double vCMTX)
		{
			V_OHp = vOH;
			V_OLp = vOL;
			V_ODp = vOD;
			V_CMTXp = vCMTX;

			V_OHn = vOH;
			V_OLn = vOL;
			V_ODn = vOD;
			V_CMTXn = vCMTX;
		}
	}

	[Serializable]
	public struct CPHYLevels
	{
		public CPHYLineLevels LineA;
		public CPHYLineLevels LineB;
		public CPHYLineLevels LineC;
		public double DeemphasisInDB;

		public void SetCphyLevels(double vOL, double vOH, double vOHHS, double vCPTX, double vOLHS, double vALP)
		{
			var levels = new CPHYLineLevels();

			levels.V_OL = vOL;
			levels.V_OH = vOH;
			levels.V_OHHS = vOHHS;
			levels.V_CPTX = vCPTX;
			levels.V_OLHS = vOLHS;
			levels.V_ALP = vALP;

			// The six-argument overload builds one CPHYLineLevels and delegates to the other
			// overload, so both assign the three lines the same way.
			SetCphyLevels(levels);
		}

		public void SetCphyLevels(CPHYLineLevels lineLevels)
		{
			LineA = lineLevels;
			LineB = lineLevels;
			LineC = lineLevels;
		}

		public void UpdateHsLevels(double vOHHs, double vCPTx, double vOLHs)
		{
			LineA.UpdateHsLevels(vOHHs, vCPTx, vOLHs);
			LineB.UpdateHsLevels(vOHHs, vCPTx, vOLHs);
			LineC.UpdateHsLevels(vOHHs, vCPTx, vOLHs);
		}

		public void UpdateLpLevels(double vOL, double vOH)
		{
			LineA.UpdateLpLevels(vOL, vOH);
			LineB.UpdateLpLevels(vOL, vOH);
			LineC.UpdateLpLevels(vOL, vOH);
		}

		public bool AreAllLinesEqual()
		{
			return ((LineA == LineB) && (LineB == LineC));
		}
	}
}
