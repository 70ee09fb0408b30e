using TelbeRen.ValiFrame.Logging;
using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// This class administrates the progress bar of a correspondent
    /// subprogramm.
    /// </summary>
    public class VFProgressBar : VFObject
    {
        /// <summary>
        /// This constructor returns an instance of an object.
        /// </summary>
        public VFProgressBar()
        {
        }

        private static Boolean m_running = false;
        private static Hashtable m_progressBarWindows = new Hashtable();
        private static Hashtable m_progressBars = new Hashtable();
        private static Int64 m_progressBarIDCounter = -1;
        private static string m_caption = "";

        /// <summary>
        /// This method creates a progress bar based on a thread.
        /// </summary>
        /// <param name="caption">The text, which shows up at the progress bar image.</param>
        /// <returns>A Int64 number, showing the id of the progress bar.</returns>
        public static Int64 Show(string caption)
        {
            m_running = false;
            try
            {
                Thread runThread = new Thread(Run);
                m_progressBarIDCounter++;
                runThread.Name = ("ProgressBar" + m_progressBarIDCounter);
                m_caption = caption;
                runThread.Start();
                while (m_running == false)
                {
                    Thread.Sleep(1);
                }
            }
            catch (Exception ex)
            {
                VFLogger.Instance.Critical(ex);
                return -1;
            }
            return m_progressBarIDCounter;
        }

        /// <summary>
        /// This method refresh the progress bar.
        /// </summary>
        /// <param name="progressBarID">The Int64 number, showing the id of the progress bar.</param>
        /// <param name="progress">The Int32 number, showing the progress.</param>
        public static void UpdateProgress(Int64 progressBarID, Int32 progress)
        {
            ProgressBar progressBar = m_progressBars[progressBarID] as ProgressBar;
            if (progress < 0)
            {
                progress = 0;
            }
            else if (progress > 100)
            {
                progress = 100;
            }
            if (progressBar != null)
            {
                if (progressBar.InvokeRequired)
                {
                    progressBar.Invoke(
                    new MethodInvoker(
                    delegate
                    {
                        progressBar.Value = progress;
                    }));
                }
                else
                {
                    progressBar.Value = progress;
                }
            }
        }

        /// <summary>
        /// This method refreshes the caption and the progress of a progress bar.
        /// </summary>
        /// <param name="progressBarID">The Int64 number, showing the id of the progress bar.</param>
        /// <param name="caption">The text, which shows up at the progress bar image.</param>
        /// <param name="progress">The Int32 number, showing the progress.</param>
        public static void UpdateProgress(Int64 progressBarID, string caption, Int32 progress)
        {
            Form  progressBarWindow = m_progressBarWindows[progressBarID] as Form;
            if (progressBarWindow != null)
            {
                if (progressBarWindow.InvokeRequired)
                {
                    progressBarWindow.Invoke(
                    new MethodInvoker(
                    delegate
                    {
                        progressBarWindow.Text = caption;
                    }));
                }
                else
                {
                    progressBarWindow.Text = caption;                    
                }
            }

            ProgressBar progressBar = m_progressBars[progressBarID] as ProgressBar;            
            if (progress < 0)
            {
                progress = 0;
            }
            else if (progress > 100)
            {
                progress = 100;
            }
            if (progressBar != null)
            {
                if (progressBar.InvokeRequired)
                {
                    progressBar.Invoke(
                    new MethodInvoker(
                    delegate
                    {
                        progressBar.Value = progress;                        
                    }));
                }
                else
                {
                    progressBar.Value = progress;
                }
            }
        }

        /// <summary>
        /// This method creates show a form presenting a progess bar.
        /// </summary>
        private static void Run()
        {
            Int64 progressBarID = m_progressBarIDCounter;
            Form progressBarWindow = new Form();
            m_progressBarWindows.Add(progressBarID, progressBarWindow);
            progressBarWindow.Icon = VFBaseIconCollection.Icons[BaseIconType.Eye] as Icon;
            progressBarWindow.Text = m_caption;
            progressBarWindow.StartPosition = FormStartPosition.CenterScreen;
            progressBarWindow.Width = 250;
            progressBarWindow.Height = 50;
            progressBarWindow.Left = 320;
            progressBarWindow.Top = 200;
            progressBarWindow.BackColor = System.Drawing.Color.LightYellow;

            ProgressBar progressBar = new ProgressBar();
            progressBar.Parent = progressBarWindow;
            progressBar.Dock = DockStyle.Fill;
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
            progressBar.Step = 1;
            progressBar.Value = 0;
            
            m_progressBars.Add(progressBarID, progressBar);
            
            m_running = true;

            progressBarWindow.ShowDialog();

            m_progressBarWindows.Remove(progressBarID);
            m_progressBars.Remove(progressBarID);
        }

        /// <summary>
        /// This method checks activity of progress bar.
        /// </summary>
        /// <param name="progressBarID">The Int64 number, showing the id of the progress bar.</param>
        /// <returns>A Boolean flag, indicating the activity of the progress bar.</returns>
        public static Boolean IsActive(Int64 progressBarID)
        {
            Form progressBarWindow = m_progressBarWindows[progressBarID] as Form;
            if (progressBarWindow == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method hide a progress bar.
        /// </summary>
        /// <param name="progressBarID">The Int64 number, showing the id of the progress bar.</param>
        public static void Hide(Int64 progressBarID)
        {
            try
            {
                Form progressBarWindow = m_progressBarWindows[progressBarID] as Form;
                Thread.Sleep(200);
                
                if (progressBarWindow != null)
                {
                    if (progressBarWindow.InvokeRequired)
                    {
                        progressBarWindow.Invoke(
                        new MethodInvoker(
                        delegate
                        {
                            progressBarWindow.Close();
                        }));
                    }
                    else
                    {
                        progressBarWindow.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                VFLogger.Instance.Critical(ex);
            }
        }

        /// <summary>
        /// This method hides all progress bar windows.
        /// </summary>
        public static void HideAll()
        {
            try
            {
                Thread.Sleep(200);
                foreach (Form progressBarWindow in new ArrayList(m_progressBarWindows.Values))
                {
                    if (progressBarWindow != null)
                    {
                        if (progressBarWindow.InvokeRequired)
                        {
                            progressBarWindow.Invoke(
                            new MethodInvoker(
                            delegate
                            {
                                progressBarWindow.Close();
                            }));
                        }
                        else
                        {
                            progressBarWindow.Close();
                        }
                    }
                }
                m_progressBarWindows.Clear();
                m_progressBars.Clear();
            }
            catch (Exception ex)
            {
                VFLogger.Instance.Critical(ex);
            }

        }
    }
}
