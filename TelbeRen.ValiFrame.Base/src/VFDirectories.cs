/*
 * Static facade that forwards almost every directory query to DirectoriesDefault.Instance, which
 * is read again on each call. CompanyRoot, Temp and the non-debug ProgramFiles path are computed
 * here instead. Those paths are rebuilt on every call and are only combined, not created on disk.
 */
using System;
using System.IO;

namespace TelbeRen.ValiFrame.Base
{
	public static class VFDirectories
	{
		#region public

		public static string ProgramFiles(string standardName)
		{
			// Check if debugger is attached. In that case a seperate (data) directory has to be used for Visual Studio.

			if (System.Diagnostics.Debugger.IsAttached)
			{
				// With a debugger attached, the provider's default for the standard is used;
				// otherwise standardName is ignored and the executing assembly's folder is
				// returned.
				return Instance.ProgramFilesDefault(standardName);
			}
			else
			{
				return VFUtilities.GetExecutingAssemblyDirectory();
			}
		}
		public static string CompanyName
		{
			get
			{
				return "TelbeRen";
			}
		}
		public static string CompanyRoot
		{
			get
			{
				// Combines the machine-wide common application data folder with CompanyName.
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName);
			}
		}
		public static string ProductRoot
		{
			get
			{
				return Instance.ProductRoot;
			}
		}
		public static string GetStandardNameFromCalibrationPath(string path)
		{
			return Instance.GetStandardNameFromCalibrationPath(path);
		}
		public static string CalibrationsOffline(string standardName)
		{
			return Instance.CalibrationsOffline(standardName);
		}
		/// <summary>
		/// Maps to the provider's parameterless Calibrations overload.
		/// </summary>
		public static string CalibrationsCommon()
		{
			return Instance.Calibrations();
		}
		public static string Calibrations(string standardName)
		{
			return Instance.Calibrations(standardName);
		}
		public static string Data(string standardName)
		{
			return Instance.Data(standardName);
		}
		public static string EnvironmentalControl
		{
			get
			{
				return Instance.EnvironmentalControl;
			}
		}
		public static string Exception
		{
			get
			{
				return Instance.Exception;
			}
		}
		public static string History()
		{
			return Instance.History();
		}
		public static string History(string standardName)
		{
			return Instance.History(standardName);
		}
		public static string ImagesCommon()
		{
			return Instance.ImagesCommon();
		}
		public static string Images(string standardName)
		{
			return Instance.Images(standardName);
		}
		public static string Licensing
		{
			get
			{
				return Instance.Licensing;
			}
		}
		public static string Pattern(string standardName)
		{
			return Instance.Pattern(standardName);
		}
		public static string SettingsCommon()
		{
			return Instance.SettingsCommon();
		}
		public static string Settings(string standardName)
		{
			return Instance.Settings(standardName);
		}
		public static string SParameter(string standardName)
		{
			return Instance.SParameter(standardName);
		}
		public static string Examples(string standardName)
		{
			return Instance.Examples(standardName);
		}
		public static string ResultsExcel
		{
			get
			{
				return Instance.ResultsExcel;
			}
		}
		public static string ResultsHtml
		{
			get
			{
				return Instance.ResultsHtml;
			}
		}
		public static string Temp
		{
			get
			{
				// Builds on ProductRoot, so it follows whatever root the provider reports.
				return Path.Combine(ProductRoot, "Tmp");
			}
		}
		#endregion public

		#region private

		static private IDirectories Instance
		{
			get
			{
				return DirectoriesDefault.Instance;
			}
		}

		#endregion private
	}
}
