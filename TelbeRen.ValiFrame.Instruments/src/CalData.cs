using System;
using System.Collections.Generic;
using System.IO;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Holds a set of cal tables and works out where their text files live. Tables are matched by
	/// Name (exact, case-sensitive), both when saving and in GetCalTable.
	/// </summary>
	public class CalData
	{
		public CalData()
		{
			m_RootPath = VFDirectories.CalibrationsCommon();
			m_Subdirectory = "";
		}

		public CalData(string baseDir)
		{
			m_RootPath = VFDirectories.Calibrations(baseDir);
			m_Subdirectory = "";
		}

		public IList<VFCalTable> CalTables
		{
			get { return m_Tables; }
		}

		public string CalTablesRootPath
		{
			get { return m_RootPath; }
			set { m_RootPath = value; }
		}

		public string CalTablesSubDirectory
		{
			get { return m_Subdirectory; }
			set { m_Subdirectory = value; }
		}

		public VFInstrumentManager InstrumentManager
		{
			get { return m_InstrumentManager; }
			set { m_InstrumentManager = value; }
		}

		public bool SkipCalTableParameterChecks
		{
			get { return m_SkipParameterChecks; }
			set { m_SkipParameterChecks = value; }
		}

		public bool LoadAllCalTablesIfExist()
		{
			// Loads from the current subdirectory and falls back to the offline folder for tables
			// not found locally.
			return LoadAllCalTablesIfExist(CalTablesSubDirectory, true);
		}

		/// <summary>
		/// Returns true if at least one table loaded. A table that fails does not stop the others,
		/// and an empty table list returns false.
		/// </summary>
		public bool LoadAllCalTablesIfExist(string directoryPath, bool offline)
		{
			var result = false;
			foreach (var t in m_Tables)
			{
				if (LoadCalTableIfExists(t, directoryPath, offline))
				{
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Load a cal table from its current name and a user-specified unqualified directory path.
		/// Returns false if table couldn't be loaded.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="directoryPath"></param>
		/// <param name="offline"></param>
		/// <returns></returns>
		public bool LoadCalTableIfExists(VFCalTable table, string directoryPath, bool offline)
		{
			return LoadAppropriateCalTableIfExist(table, directoryPath, new List<string> { table.Name }, offline);
		}

		public bool LoadAndAddCalTableIfExists(VFCalTable table, string directoryPath, bool offline)
		{
			// The table is registered before loading, so it stays in CalTables even when no file
			// is found or the import fails.
			m_Tables.Add(table);
			return LoadAppropriateCalTableIfExist(table, directoryPath, new List<string> { table.Name }, offline);
		}

		/// <summary>
		/// Load a cal table from one of multiple supplied names and a user-specified unqualified directory path.
		/// The first name in the supplied list is the target name and will be used as export name if necessary.
		/// Returns false if table couldn't be loaded.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="directoryPath"></param>
		/// <param name="nameCandidates"></param>
		/// <param name="offline"></param>
		/// <returns></returns>
		public bool LoadCalTableIfExists(VFCalTable table, string directoryPath, IEnumerable<string> nameCandidates, bool offline)
		{
			return LoadAppropriateCalTableIfExist(table, directoryPath, nameCandidates, offline);
		}

		/// <summary>
		/// The local folder is tried first, and the offline folder only when offline is requested
		/// and nothing was found locally. Any exception, including one for a file that exists but
		/// fails to import, is logged and returned as false rather than rethrown.
		/// </summary>
		protected virtual bool LoadAppropriateCalTableIfExist(VFCalTable table, string directoryPath, IEnumerable<string> nameCandidates, bool offline)
		{
			var suceeded = false;

			try
			{
				suceeded = LoadCalTableFromFileIfExists(table, directoryPath, nameCandidates, false);
				if (offline && !suceeded)
				{
					suceeded = LoadCalTableFromFileIfExists(table, directoryPath, nameCandidates, true);
				}
			}
			catch (Exception e)
			{
				VFLogger.Instance.Critical(e);
				return false;
			}
			finally
			{
				// This runs on success, miss and failure alike, so the table always takes this
				// container's check setting. An instrument manager already set on the table is
				// kept.
				table.SkipParameterChecks = SkipCalTableParameterChecks;
				if (table.InstrumentManager == null && InstrumentManager != null)
				{
					table.InstrumentManager = InstrumentManager;
				}
			}

			return suceeded;
		}

		/// <summary>
		/// Candidates are tried in order and the first existing file wins: names {"A","B"} with
		/// only B.txt present loads B.txt. An existing file that fails to import throws instead of
		/// falling through to later names.
		/// </summary>
		private bool LoadCalTableFromFileIfExists(VFCalTable table, string directoryPath, IEnumerable<string> nameCandidates, bool offline)
		{
			var finalDirectoryPath = GetFinalDirectoryPath(directoryPath, offline);

			foreach (var name in nameCandidates)
			{
				var tableFileName = name + ".txt";
				var pathToCalFile = Path.Combine(finalDirectoryPath, tableFileName);

				if (File.Exists(pathToCalFile))
				{
					if (table.ImportFromTextFile(pathToCalFile))
					{
						VFLogger.Instance.Internal("Loaded calibration data file from \"" + pathToCalFile + "\"");
					}
					else
					{
						var message = "Could not load calibration data from \"" + pathToCalFile + "\"";
						VFLogger.Instance.Critical(message);
						throw new Exception(message);
					}
					return true;
				}
			}
			return false;
		}

		public void SaveCalTable(VFCalTable table, bool offline)
		{
			SaveCalTable(table, CalTablesSubDirectory, offline);
		}

		/// <summary>
		/// Save a cal table to file, setting a user-specified directory path and local/offline setting.
		/// </summary>
		/// <param name="table"></param>
		/// <param name="directoryPath"></param>
		/// <param name="offline"></param>
		public virtual void SaveCalTable(VFCalTable table, string directoryPath, bool offline)
		{
			// A missing target folder is created; if creation fails, the error is rethrown with
			// the path.
			var finalDirectoryPath = GetFinalDirectoryPath(directoryPath, offline);

			if (!Directory.Exists(finalDirectoryPath))
			{
				try
				{
					Directory.CreateDirectory(finalDirectoryPath);
				}
				catch (Exception exception)
				{
					throw new Exception("Could not create folder \"" + finalDirectoryPath + "\" for cal table", exception);
				}
			}

            // The offline flag goes into the parameter list before export so that it is persisted
            // in the file.
            table.SetOffline(offline);
            
			var pathToCalFile = Path.Combine(finalDirectoryPath, table.Name + ".txt");
			if (!table.ExportToTextFile(pathToCalFile))
			{
				throw new Exception("Could not save cal table " + table.Name + " to file \"" + pathToCalFile + "\"");
			}

			// Reload from file to make sure that exported data is correct and valid
			if (offline && !LoadCalTableIfExists(table, finalDirectoryPath, false))
			{
				VFLogger.Instance.Warning("Could not re-load calibration data after saving it.");
			}
		
			// Replace if necessary (inter-procedural!)
			for (var i = 0; i < m_Tables.Count; i++)
			{
				if (m_Tables[i].Name == table.Name)
				{
					m_Tables[i] = table;
				}
			}
		}

		/// <summary>
		/// name is used as given, so it must include the extension. directoryPath is not resolved
		/// through GetFinalDirectoryPath. A missing file is not an error.
		/// </summary>
		public void DeleteCalTableIfExists(string directoryPath, string name)
		{
			var calFile = Path.Combine(directoryPath, name);
			try
			{
				if (File.Exists(calFile))
				{
					File.Delete(calFile);
				}
			}
			catch (Exception e)
			{
				throw new Exception("Deleting calibration file \"" + calFile + "\" failed", e);
			}
		}

		public virtual void DeleteCalTablesIfExist(string directoryPath, IEnumerable<string> names)
		{
			foreach (var n in names)
			{
				DeleteCalTableIfExists(directoryPath, n);
			}
		}

		public VFCalTable GetCalTable(string name)
		{
			// Returns the first exact-name match, or null.
			if (m_Tables != null)
			{
				foreach (var t in m_Tables)
				{
					if (t.Name == name)
					{
						return t;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Rooted paths are returned unchanged. A relative path is cut after its standard name and
		/// re-anchored under the local or offline root of that standard, e.g.
		/// "Std\Calibrations\Sub" with standard "Std" gives Calibrations(Std)\Sub.
		/// </summary>
		internal static string GetFinalDirectoryPath(string directoryPath, bool offline)
		{
			// if the path is rooted, we are done here
			if (Path.IsPathRooted(directoryPath))
			{
				return directoryPath;
			}

			// otherwise we assume a cal table path is provided as above
			var stdName = VFDirectories.GetStandardNameFromCalibrationPath(directoryPath);
			var standardNameIndex = directoryPath.IndexOf(stdName, StringComparison.OrdinalIgnoreCase);

			// The end is the remaining tail if supplied directory begins with CalibrationsCommon/TestTypeX/
			var end = directoryPath.Substring(standardNameIndex + stdName.Length).TrimStart(' ', Path.DirectorySeparatorChar);

			// compatibility: leading "Calibrations\" or "CalibrationsOffline\" folder names are ignored
			end = end.Replace("CalibrationsOffline", "");
			end = end.Replace("Calibrations", "").Trim('\\');

			// offline does not include available serial numbers, result is established purely relative to adjacent TestProject folder
			if (offline)
			{
				return Path.Combine(VFDirectories.CalibrationsOffline(stdName), end);
			}

			// build a subpath from referenced root folder + supplied path
			return Path.Combine(VFDirectories.Calibrations(stdName), end);
		}

		#region Modify Directory/Table Names

		/// <summary>
		/// Rename all calibration directories under every top level directory starting from a user-specified common root.
		/// The change is mirrored in all local calibrations and offline calibrations.
		/// </summary>
		/// <param name="standardName"></param>
		/// <param name="oldPattern"></param>
		/// <param name="newPattern"></param>
		public void RenameDirectories(string standardName, string oldPattern, string newPattern)
		{
			var pathLocalCalibrations = VFDirectories.Calibrations(standardName);
			RenameDirectoriesInternal(pathLocalCalibrations, oldPattern, newPattern);

			var pathOfflineCalibrations = VFDirectories.CalibrationsOffline(standardName);
			RenameDirectoriesInternal(pathOfflineCalibrations, oldPattern, newPattern);
		}

		/// <summary>
		/// Only first-level directories whose names contain oldPattern are renamed. A rename is
		/// skipped when the target already exists, and a failed move only warns, so the remaining
		/// folders are still processed.
		/// </summary>
		private void RenameDirectoriesInternal(string directoryPath, string oldPattern, string newPattern)
		{
			var dirList = VFFileSystem.GetDirectoriesContaining(directoryPath, oldPattern, VFFileSystem.DirectorySearchDepthE.FirstLevel);

			foreach (var dir in dirList)
			{
				// Replace acts on the full path, so oldPattern occurring in a parent folder name
				// is changed as well.
				var dirModified = dir.Replace(oldPattern, newPattern);

				if (!Directory.Exists(dirModified))
				{
					try
					{
						Directory.Move(dir, dirModified);
					}
					catch (Exception exception)
					{
						VFLogger.Instance.Warning("Exception while trying to rename a calibration data folder from '" + dir + "' to '" + dirModified + "'.", exception);
					}
				}
			}
		}

		public void RenameTables(string standardName, string subDirectory, string oldPattern, string newPattern)
		{
			var pathLocalCalibrations = Path.Combine(VFDirectories.Calibrations(standardName), subDirectory);
			RenameTablesInternal(pathLocalCalibrations, oldPattern, newPattern);

			var pathOfflineCalibrations = Path.Combine(VFDirectories.CalibrationsOffline(standardName), subDirectory);
			RenameTablesInternal(pathOfflineCalibrations, oldPattern, newPattern);
		}

		private void RenameTablesInternal(string directoryPath, string oldPattern, string newPattern)
		{
			if (!Directory.Exists(directoryPath))
			{
				return;
			}

			// oldPattern serves as the file search pattern. With its wildcards removed it becomes
			// the literal text replaced in both the file name and the file content, e.g. "*Old*"
			// gives "Old".
			var oldTableStub = oldPattern.Replace("*", "");
			var newTableStub = newPattern.Replace("*", "");

			var tables = Directory.GetFiles(directoryPath, oldPattern);

			foreach (var t in tables)
			{
				// Files whose path already contains the new stub are skipped, so running this
				// again does not rename them a second time.
				if (!t.Contains(newTableStub))
				{
					RenameTable(t, oldTableStub, newTableStub);
				}
			}
		}

		private void RenameTable(string oldFilePath, string oldPattern, string newPattern)
		{
			// The content is read before the move. If the write fails after the move, the file
			// keeps its new name but still has the old content, and only a warning is logged.
			var modifiedText = File.ReadAllText(oldFilePath).Replace(oldPattern, newPattern);
			var fileNameModified = oldFilePath.Replace(oldPattern, newPattern);
			try
			{
				File.Move(oldFilePath, fileNameModified);
				File.WriteAllText(fileNameModified, modifiedText);
			}
			catch (Exception exception)
			{
				VFLogger.Instance.Warning("Exception while trying to rename a calibration data file from '" + oldFilePath + "' to '" + fileNameModified + "'.", exception);
			}
		}

		public void MoveToSubDirectory(string standardName, string subDirSource, string subDirTarget, string filePattern)
		{
			var dirLocalCalSource = Path.Combine(VFDirectories.Calibrations(standardName), subDirSource);
			MoveContentToSubDirectory(dirLocalCalSource, subDirTarget, filePattern);

			var dirOfflineCalSource = Path.Combine(VFDirectories.CalibrationsOffline(standardName), subDirSource);
			MoveContentToSubDirectory(dirOfflineCalSource, subDirTarget, filePattern);
		}

		private void MoveContentToSubDirectory(string sourcePath, string targetSubDirectory, string searchPattern)
		{
			// If the target subdirectory already exists, nothing is moved, so repeated calls do
			// nothing.
			var dirCalSourceTarget = Path.Combine(sourcePath, targetSubDirectory);

			if (Directory.Exists(dirCalSourceTarget))
			{
				return;
			}

			Directory.CreateDirectory(dirCalSourceTarget);
			VFFileSystem.MoveFiles(new DirectoryInfo(sourcePath), dirCalSourceTarget, searchPattern);
		}

		#endregion

		private string m_RootPath;
		protected string m_Subdirectory;
		protected VFInstrumentManager m_InstrumentManager;
		protected bool m_SkipParameterChecks;
		protected IList<VFCalTable> m_Tables = new List<VFCalTable>();
	}
}
