/*
 * Convolves a sample list with a kernel, either in one pass or in contiguous chunks run as
 * parallel tasks. Each path has the private ConvolutionTask fill one slot of a result array, and
 * the slots are then passed in chunk order to VFUtilities.ArrayofEnumerablesToList. Samples before
 * index 0 count as zero, and those past the end wrap to the start.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelbeRen.ValiFrame.Base
{
    public class Convolution
    {
        protected readonly List<float> m_RawData;
        protected readonly List<float> m_Kernel;

        public Convolution(List<float> rawData, List<float> kernel)
        {
            m_RawData = rawData;
            m_Kernel = kernel;
        }

        public virtual List<float> Convolve()
        {
            List<float>[] results = new List<float>[1];
            ConvolutionTask(0, m_RawData.Count, ref results[0]);
            {
                return VFUtilities.ArrayofEnumerablesToList(results);
            }
        }

        public virtual List<float> ConvolveInParallel()
        {
            // One task per processor less one, with a floor of one.
            int usedThreadCount = System.Environment.ProcessorCount - 1;
            if (usedThreadCount <= 0)
            { usedThreadCount = 1; }
            List<float>[] results = new List<float>[usedThreadCount];
            List<Task> ConvolutionTasks = new List<Task>();
            int minRangePerThread = m_RawData.Count / usedThreadCount;
            // Example: 10 samples over 3 tasks gives chunks starting at 0, 3 and 6 of 3, 3 and 4
            // samples, because the last chunk takes the remainder.
            int leftoverSamples = m_RawData.Count - minRangePerThread * usedThreadCount;
            int lastRangePerThread = minRangePerThread + leftoverSamples;
            int lastChunkNo = usedThreadCount - 1;
            for (int ChunkNo = 0; ChunkNo < usedThreadCount; ChunkNo++)
            {
                int numberOfElements;
                // A per-iteration copy, so each lambda captures its own chunk number.
                int chunkNo = ChunkNo;
                int startIndex = chunkNo * minRangePerThread;
                if (chunkNo == lastChunkNo)
                {
                    numberOfElements = lastRangePerThread;
                }
                else
                {
                    numberOfElements = minRangePerThread;
                }
                Task ConvolutionTask = new Task(() => this.ConvolutionTask(startIndex, numberOfElements, ref results[chunkNo]));
                ConvolutionTask.Start();
                ConvolutionTasks.Add(ConvolutionTask);
            }
            Task.WaitAll(ConvolutionTasks.ToArray());
            return VFUtilities.ArrayofEnumerablesToList(results);
        }

        private void ConvolutionTask(int startIndex, int dataCount, ref List<float> result)
        {
            List<float> task_out = new List<float>();
            // Runs over dataCount + K - 1 positions, reading samples that lie before startIndex as
            // well, so chunk edges match a single pass.
            for (int index = startIndex; index < startIndex + dataCount +m_Kernel.Count - 1 ; index++)
            {
                float convolvedValue = 0;
                for (int p = 0; p < m_Kernel.Count; p++)
                {
                    int rawIndex = index - p;

                    if (rawIndex >= m_RawData.Count)
                    {
                        rawIndex = rawIndex - m_RawData.Count;
                    }

                    if (rawIndex < 0)
                    {
                        // rawIndex only falls as p grows, so every later term would also be
                        // negative.
                        break;
                    }

                    convolvedValue = convolvedValue + m_RawData[rawIndex] * m_Kernel[p];
                }

                task_out.Add(convolvedValue);
            }
            // Skipping K/2 values centres each output on its sample. With 3 taps, output j sums
            // raw[s+j+1]*k0 + raw[s+j]*k1 + raw[s+j-1]*k2.
            result = task_out.GetRange(m_Kernel.Count / 2, dataCount);
        }
    }
}
