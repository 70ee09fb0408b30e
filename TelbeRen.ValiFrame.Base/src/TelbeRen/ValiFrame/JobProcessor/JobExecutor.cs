/*
 * Runs jobs on the .NET thread pool while keeping at most a fixed number in flight, and hands
 * finished jobs back to consumers in completion order. AddJob starts a job at once while a slot is
 * free and otherwise queues it. When a job ends, JobDone publishes it to the finished queue, frees
 * its worker ID and starts the next queued job. Consumers block in GetFinishedJob until a result
 * arrives. Clear drops queued work, waits for running jobs and discards unread results. One lock
 * guards the request side and another the results, and JobDone takes them one after the other,
 * never nested.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Logging;
using System;
using System.Collections.Generic;
using System.Threading;

namespace TelbeRen.ValiFrame.JobProcessor
{
    /// <summary>
    /// Class to process jobs in other threads.
    /// </summary>
    public class JobExecutor<TParameter, TResult>
    {
        public JobExecutor(int numberOfThreads = 0)
        {
            m_LockRequests = new object();
            m_LockResults = new object();

            m_MaxNumberOfThreads = numberOfThreads;
            if (m_MaxNumberOfThreads < 1)
            {
                // For example, 8 processors give 7 workers, and a single processor still gives 1.
                m_MaxNumberOfThreads = Math.Max(1, GetNumberOfCores() - 1);    // Use all but one processor for the user interface thread
            }

            m_NumberOfActiveThreads = 0;
            // Holds one flag per worker ID from 0 to max-1; true means the ID is free.
            m_AvailableWorkerIds = new List<bool>();
            for (int i = 0; i < m_MaxNumberOfThreads; i++)
            {
                m_AvailableWorkerIds.Add(true);
            }

            m_RequestedJobs = new Queue<Job<TParameter, TResult>>();
            m_FinishedJobs = new Queue<Job<TParameter, TResult>>();
        }

        private object m_LockRequests;
        private object m_LockResults;

        private int m_MaxNumberOfThreads;
        private int m_NumberOfActiveThreads;
        private List<bool> m_AvailableWorkerIds;
        private Queue<Job<TParameter, TResult>> m_RequestedJobs;
        private Queue<Job<TParameter, TResult>> m_FinishedJobs;

        private static int GetNumberOfCores()
        {
            return Environment.ProcessorCount;
        }

        public int GetNumberOfWorkers() { return m_MaxNumberOfThreads; }

        /// <summary>
        /// Clear all leftover jobs and block until all jobs are finished.
        /// </summary>
        public void Clear()
        {
            lock (m_LockRequests)
            {
                if (m_RequestedJobs.Count > 0)
                {
                    VFLogger.Instance.Internal("Requested job queue is not empty, " + m_RequestedJobs.Count
                        + " left in queue.");
                    m_RequestedJobs.Clear();
                }

                while (m_NumberOfActiveThreads > 0)
                {
                    // Monitor.Wait releases m_LockRequests, so JobDone can run and pulse after
                    // each job. The request queue was emptied first, so no new job starts
                    // meanwhile.
                    Monitor.Wait(m_LockRequests);
                }
            }

            lock (m_LockResults)
            {
                if (m_FinishedJobs.Count > 0)
                {
                    Console.WriteLine("Finished job queue is not empty, " + m_FinishedJobs.Count
                        + " left in queue.");
                    // This also discards results of jobs that finished while Clear was waiting.
                    m_FinishedJobs.Clear();
                }
            }
        }

        public void AddJob(Job<TParameter, TResult>.JobExecutionDelegate executeJob, TParameter parameter)
        {
            var job = new Job<TParameter, TResult>(executeJob, parameter);
            AddJob(job);
        }

        public void AddJob(Job<TParameter, TResult> job)
        {
            lock (m_LockRequests)
            {
                // The active count and worker flags change only under m_LockRequests, so this
                // check and the start cannot interleave with JobDone.
                if (m_NumberOfActiveThreads < m_MaxNumberOfThreads)
                {
                    AddJobToDotNetThreadPoolQueue(job);
                }
                else
                {
                    m_RequestedJobs.Enqueue(job);
                }
            }
        }

        private void AddJobToDotNetThreadPoolQueue(Job<TParameter, TResult> job)
        {
            m_NumberOfActiveThreads++;
            job.WorkerId = AcquireWorkerId();
            // The job object travels as the callback state and is unpacked in JobCaller.
            ThreadPool.QueueUserWorkItem(new WaitCallback(JobCaller), job);
        }

        /// <summary>
        /// Takes the lowest free ID, so jobs running at the same time never share one and job code
        /// can index per-worker resources by WorkerId. Callers hold m_LockRequests.
        /// </summary>
        private int AcquireWorkerId()
        {
            for (int i = 0; i < m_MaxNumberOfThreads; i++)
            {
                if (m_AvailableWorkerIds[i])
                {
                    m_AvailableWorkerIds[i] = false;
                    return i;
                }
            }
            throw new Exception("No worker ID available");
        }

        private void ReleaseWorkerId(int id)
        {
            m_AvailableWorkerIds[id] = true;
        }

        /// <summary>
        /// Exceptions from the job are logged, not rethrown. The job is still reported finished
        /// with whatever Result it had, so consumers get one entry for every job started.
        /// </summary>
        public void JobCaller(object jobObject)
        {
            VFCulture.SetCultureInvariantOnCurrentThread();

            Job<TParameter, TResult> job = (Job<TParameter, TResult>)jobObject;
            try
            {
                job.Execute();
            }
            catch (Exception e)
            {
                VFLogger.Instance.Internal(
                    "Job execution exception. Details: " + e);
            }
            JobDone(job);
        }

        internal void JobDone(Job<TParameter, TResult> job)
        {
            lock (m_LockResults)
            {
                // The result is published before the worker slot is freed; Pulse wakes one waiter
                // in GetFinishedJob.
                m_FinishedJobs.Enqueue(job);
                Monitor.Pulse(m_LockResults);
            }

            lock (m_LockRequests)
            {
                ReleaseWorkerId(job.WorkerId);
                m_NumberOfActiveThreads--;
                if (m_RequestedJobs.Count > 0)
                {
                    var nextJob = m_RequestedJobs.Dequeue();
                    // The freed slot goes straight to the oldest queued job, keeping the maximum
                    // number running while work remains.
                    AddJobToDotNetThreadPoolQueue(nextJob);
                }
                // Wakes Clear, which waits for the active count to reach zero.
                Monitor.Pulse(m_LockRequests);
            }
        }

        /// <summary>
        /// Waits with no timeout, so calling it more times than jobs were added blocks forever.
        /// </summary>
        public Job<TParameter, TResult> GetFinishedJob()
        {
            Job<TParameter, TResult> retVal;

            lock (m_LockResults)
            {
                // Waits until a result is queued; another caller may take a pulsed result first,
                // so the count is checked again after each wake.
                while (m_FinishedJobs.Count <= 0)
                {
                    Monitor.Wait(m_LockResults);
                }

                retVal = m_FinishedJobs.Dequeue();
            }

            return retVal;
        }

        /// <summary>
        /// Results arrive in completion order, not submission order; use GetFinishedJob to match
        /// them by JobNumber or Parameter.
        /// </summary>
        public TResult GetFinishedJobResult()
        {
            Job<TParameter, TResult> job = GetFinishedJob();
            return job.Result;
        }
    }
}
