/*
 * Console benchmark for JobExecutor that times 20 CPU-bound jobs with 2, 4, 6, 8 and 10 workers in
 * two feeding patterns. In the regular run, a separate thread adds all the jobs while the main
 * thread collects results. In the delayed run, that thread adds only half, and the main thread
 * adds one more after each of the first ten results. Each run ends with Clear and prints the total
 * time, plus the clear time when it is not zero. Setting s_Verbose prints per-job start, finish
 * and receipt lines.
 */
using System;
using System.Threading;
using TelbeRen.ValiFrame.JobProcessor;

namespace Test
{
    class Program
    {
        /// <summary>
        /// When false, only the timing lines are printed.
        /// </summary>
        static bool s_Verbose = false;

        static void Main(string[] args)
        {
            Console.WriteLine("Regular:");
            ProcessJobs(numJobs: 20, numThreads: 2);
            ProcessJobs(numJobs: 20, numThreads: 4);
            ProcessJobs(numJobs: 20, numThreads: 6);
            ProcessJobs(numJobs: 20, numThreads: 8);
            ProcessJobs(numJobs: 20, numThreads: 10);
            Console.WriteLine();

            Console.WriteLine("Delayed:");
            ProcessJobsDelayed(numJobs: 20, numThreads: 2);
            ProcessJobsDelayed(numJobs: 20, numThreads: 4);
            ProcessJobsDelayed(numJobs: 20, numThreads: 6);
            ProcessJobsDelayed(numJobs: 20, numThreads: 8);
            ProcessJobsDelayed(numJobs: 20, numThreads: 10);

            // Keeps the console open until Enter is pressed.
            Console.ReadLine();
        }

        static void ProcessJobs(int numJobs, int numThreads)
        {
            var totalDurationStopwatch = new System.Diagnostics.Stopwatch();
            var cleanupDurationStopwatch = new System.Diagnostics.Stopwatch();
            // numThreads is passed explicitly, so the processor-count default of JobExecutor is
            // not used here.
            var jobExecutor = new JobExecutor<int, int>(numThreads);

            totalDurationStopwatch.Start();
            // This thread can add jobs while the main thread blocks in GetFinishedJob, because
            // AddJob uses the request lock and GetFinishedJob the results lock.
            var requestThread = new Thread(() =>
            {
                for (int i = 0; i < numJobs; i++)
                {
                    jobExecutor.AddJob(ProcessJob, 1 + i);
                }
            });
            requestThread.Start();

            // Collects exactly as many results as jobs are added. Clear may still wait briefly,
            // because JobDone publishes a result before it decrements the active count.
            for (int i = 0; i < numJobs; i++)
            {
                var job = jobExecutor.GetFinishedJob();
                if (s_Verbose)
                {
                    Console.WriteLine("Received job " + job.JobNumber.ToString("00") + " result from worker " + job.WorkerId.ToString("00"));
                }
            }

            cleanupDurationStopwatch.Start();
            jobExecutor.Clear();
            cleanupDurationStopwatch.Stop();

            totalDurationStopwatch.Stop();

            if (cleanupDurationStopwatch.ElapsedMilliseconds > 0)
            {
                Console.WriteLine("Clearing the job queues took " + cleanupDurationStopwatch.ElapsedMilliseconds + " ms");
            }
            Console.WriteLine("Processing " + numJobs + " jobs on " + numThreads + " threads took " + totalDurationStopwatch.ElapsedMilliseconds + " ms");
        }

        static void ProcessJobsDelayed(int numJobs, int numThreads)
        {
            var totalDurationStopwatch = new System.Diagnostics.Stopwatch();
            var cleanupDurationStopwatch = new System.Diagnostics.Stopwatch();
            var jobExecutor = new JobExecutor<int, int>(numThreads);

            totalDurationStopwatch.Start();
            var requestThread = new Thread(() =>
            {
                // Only the first half of the jobs is queued here; the rest come from the
                // collecting loop.
                for (int i = 0; i < numJobs / 2; i++)
                {
                    jobExecutor.AddJob(ProcessJob, 1 + i);
                }
            });
            requestThread.Start();

            for (int i = 0; i < numJobs; i++)
            {
                var job = jobExecutor.GetFinishedJob();
                if (s_Verbose)
                {
                    Console.WriteLine("Received job " + job.JobNumber.ToString("00") + " result from worker " + job.WorkerId.ToString("00"));
                }

                // Adds one job for each of the first ten results, so 10 + 10 jobs match the 20
                // results collected; parameters 1 to 10 are used twice.
                if (i < numJobs / 2)
                {
                    jobExecutor.AddJob(ProcessJob, 1 + i);
                }
            }

            cleanupDurationStopwatch.Start();
            jobExecutor.Clear();
            cleanupDurationStopwatch.Stop();

            totalDurationStopwatch.Stop();

            if (cleanupDurationStopwatch.ElapsedMilliseconds > 0)
            {
                Console.WriteLine("Clearing the job queues took " + cleanupDurationStopwatch.ElapsedMilliseconds + " ms");
            }
            Console.WriteLine("Processing " + numJobs + " jobs on " + numThreads + " threads took " + totalDurationStopwatch.ElapsedMilliseconds + " ms");
        }

        static Random s_Random = new Random();

        public static void ProcessJob(Job<int, int> job)
        {
            int delayTimeInMs = s_Random.Next(100, 500);
            if (s_Verbose)
            {
                Console.WriteLine("Starting job " + job.JobNumber.ToString("00")
                    + " in worker " + job.WorkerId.ToString("00")
                    + " / thread " + Thread.CurrentThread.ManagedThreadId.ToString("00"));
            }

            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            double result = 0;
            // Burns CPU with 10,000,000 Math.Pow calls before the negated parameter is stored as
            // the result; parameter 3 gives -3.
            for (int x = 0; x < 10000000; x++)
            {
                result = Math.Pow(x, job.Parameter);
            }
            job.Result = -job.Parameter;
            sw.Stop();

            if (s_Verbose)
            {
                Console.WriteLine("Finished job " + job.JobNumber.ToString("00")
                    + " in worker " + job.WorkerId.ToString("00")
                    + " / thread " + Thread.CurrentThread.ManagedThreadId.ToString("00")
                    + " after " + sw.ElapsedMilliseconds.ToString("0000") + " ms");
            }
        }
    }
}
