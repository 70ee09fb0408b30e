/*
 * Computes a discrete convolution of m_RawData with m_Kernel, either in one pass or split into
 * contiguous output chunks that run as parallel tasks. Raw indices past the end wrap around to the
 * start of the raw data. Raw indices before the start are read from the end of m_PreRawData, and
 * count as zero when it is null. Each chunk fills its own slot of a result array, and
 * VFUtilities.ArrayofEnumerablesToList joins the slots in chunk order, so both paths compute every
 * output from the same inputs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelbeRen.ValiFrame.Base
{
    public class ConvolutionWithPreData : Convolution
    {      
        private readonly List<float> m_PreRawData;      

        public ConvolutionWithPreData(List<float> rawData, List<float> preRawData, List<float> kernel)
            : base(rawData, kernel)
        {            
                m_PreRawData = preRawData;                       
        }

        public override List<float> Convolve()
        {            
            var result = new List<float>[1];
            // A single chunk covers every raw sample.
            ConvolutionTask(0, m_RawData.Count, ref result[0]);
            return VFUtilities.ArrayofEnumerablesToList(result);
        }

        /// <summary>
        /// Perform convolution calculation in parallel
        /// </summary>
        public override List<float> ConvolveInParallel()
        {            
            // Determine the number of threads that will work on a task containing numOfElementsForEachTask
            int numOfThreads = Environment.ProcessorCount - 1;
            if (numOfThreads <= 0)
            {
                numOfThreads = 1; // Must at least use one extra task to perform work
            }
            var result = new List<float>[numOfThreads];
            var taskList = new List<Task>();

            //numOfElementsForEachTask
            int normalTaskElements = m_RawData.Count / numOfThreads;
            // Example: 10 samples on 3 tasks give 3 elements per task with 1 left over, so the
            // chunks start at 0, 3 and 6 and hold 3, 3 and 4 elements.
            int remainingElements = m_RawData.Count - normalTaskElements * numOfThreads;
            int lastTaskElements = normalTaskElements + remainingElements;
            int lastTaskIndex = numOfThreads - 1;

            for (int i = 0; i < numOfThreads; i++)
            {
                int numberOfElements;
                // A for loop shares one variable across all iterations, so each lambda must
                // capture this copy to write its own result slot.
                int taskId = i;

                var startIndex = taskId * normalTaskElements;

                if (taskId == lastTaskIndex)
                    numberOfElements = lastTaskElements;
                else
                    numberOfElements = normalTaskElements;

                Task equalizeTask = new Task(() => ConvolutionTask(startIndex, numberOfElements, ref result[taskId]));
                equalizeTask.Start();

                taskList.Add(equalizeTask);
            }

            // Each task writes only its own slot, so waiting for all of them is the only
            // synchronization needed before the slots are joined.
            Task.WaitAll(taskList.ToArray());          
            return VFUtilities.ArrayofEnumerablesToList(result);

        }

        /// <summary>
        /// Fills result with outputs for raw positions startIndex up to startIndex+dataCount-1,
        /// each centred on the kernel.
        /// </summary>
        private void ConvolutionTask(int startIndex, int dataCount, ref List<float> result)
        {            
            List<float> resultT = new List<float>();
            // Runs Kernel.Count - 1 extra positions so the centred window taken at the end has
            // data. For example, kernel 3, start 0 and count 4 compute i = 0..5, and GetRange(1,
            // 4) keeps i = 1..4.
            for (int i = startIndex; i < startIndex + dataCount + m_Kernel.Count - 1; i++)
            {
                float sum = 0;
                for (int j = 0; j < m_Kernel.Count; j++)
                {
                    int indexOfrawDataToProcess = i - j;

                    // Indices past the end wrap to the start. For example, with 4 samples, index 4
                    // reads sample 0.
                    if (indexOfrawDataToProcess >= m_RawData.Count)
                        indexOfrawDataToProcess = indexOfrawDataToProcess - m_RawData.Count;

                    if (indexOfrawDataToProcess >= 0)
                    {
                        sum += m_RawData[indexOfrawDataToProcess] * m_Kernel[j];
                    }
                    else if (indexOfrawDataToProcess < 0 && m_PreRawData != null)
                    {
                        sum += m_PreRawData[m_PreRawData.Count + indexOfrawDataToProcess] * m_Kernel[j];
                    }
                }

                resultT.Add(sum);
            }           
            result = resultT.GetRange(m_Kernel.Count / 2, dataCount);
        }
    }
}
