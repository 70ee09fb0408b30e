/*
 * Parses the text output file of the eye-opening script into a results object. GetResults resets
 * all values to NaN and then passes every line of the file to two line parsers. Each parser sets
 * its fields only when its marker text is found and the number parses. Values that are not found
 * stay NaN, so IsValid on the returned object shows whether every field was filled. The same
 * results instance is reused and returned on each call, so a later call changes an object that an
 * earlier caller still holds.
 */
using System;
using System.Linq;
using System.IO;
using System.Globalization;

namespace TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript
{
    public class Sas3EyeOpeningResultReader
    {
        public Sas3EyeOpeningResults m_Results;

        public Sas3EyeOpeningResultReader()
        {
            m_Results = new Sas3EyeOpeningResults();
            m_Results.SetPropertiesToDefault();
        }

        public Sas3EyeOpeningResults GetResults(string resultFileName)
        {
            m_Results.SetPropertiesToDefault();
            GetScriptResults(resultFileName);
            return m_Results;
        }

        private void GetScriptResults(string scriptResultFileName)
        {
            // A later matching line overwrites values from an earlier one, so the last match in
            // the file wins.
            foreach (string line in ReadFileLines(scriptResultFileName))
            {
                GetExtractedTxAmplitude(line);
                GetEyeOpeningAndMaxReferenceCursorResult(line);
            }
        }

        public void GetExtractedTxAmplitude(string line)
        {
            string resultTextStart = "Extracted TX amplitude at ET (DC losses not de-embedded):";
            string resultTextEnd = " mVpp";

            string newLine = line.Trim();
            if(newLine.StartsWith(resultTextStart) && newLine.EndsWith(resultTextEnd))
            {
                // Replace removes every occurrence of the markers, and the leftover text must be a
                // bare number; for example, the marker, then "812.5", then " mVpp" leaves 812.5.
                newLine = newLine.Replace(resultTextStart, "");
                newLine = newLine.Replace(resultTextEnd, "");
                newLine = newLine.Trim();

                double extractedTxAmplitude;
                if (double.TryParse(newLine, NumberStyles.Any, CultureInfo.InvariantCulture, out extractedTxAmplitude))
                {
                    m_Results.ExtractedTxAmplitude = extractedTxAmplitude;
                }
            }
        }

        public void GetEyeOpeningAndMaxReferenceCursorResult(string line)
        {
            if(!line.Contains("Result:"))
            {
                return;
            }

            // Fields are split on spaces with empty entries dropped. Index 1 goes to
            // EyeOpeningPercentage, index 3 divided by 1000 goes to ReferenceCursor, and index 5
            // goes to MaxDfe. A line that contains "Result:" but has fewer than six fields throws
            // IndexOutOfRangeException.
            string[] splitLine = line.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
            double eyeOpenPercentage;
            if (double.TryParse(splitLine[3], NumberStyles.Any, CultureInfo.InvariantCulture, out eyeOpenPercentage))
            {
                m_Results.ReferenceCursor = eyeOpenPercentage / 1000;
            }
            if (double.TryParse(splitLine[1], NumberStyles.Any, CultureInfo.InvariantCulture, out eyeOpenPercentage))
            {
                m_Results.EyeOpeningPercentage = eyeOpenPercentage;
            }
            if (double.TryParse(splitLine[5], NumberStyles.Any, CultureInfo.InvariantCulture, out eyeOpenPercentage))
            {
                m_Results.MaxDfe = eyeOpenPercentage;
            }
        }

        private string[] ReadFileLines(string filePath)
        {
            // A missing file yields no lines, so every value stays NaN instead of the call
            // throwing.
            if (!File.Exists(filePath))
            {
                return new string[0];
            }

            return File.ReadAllLines(filePath);
        }
    }
}
