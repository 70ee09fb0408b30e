/*
 * Carries one unit of work for JobExecutor: a parameter, a result slot, the delegate that computes
 * the result, a sequence number and the worker slot it ran in. The delegate receives the job
 * itself, so it reads Parameter and writes Result.
 */
namespace TelbeRen.ValiFrame.JobProcessor
{
    /// <summary>
    /// Represents a job that can be executed in a separate thread.
    /// </summary>
    public class Job<TParameter, TResult>
    {
        public delegate void JobExecutionDelegate(Job<TParameter, TResult> job);

        public Job(JobExecutionDelegate executionDelegate, TParameter parameter)
        {
            m_JobNumber = GetNextJobNumber();
            m_Parameter = parameter;
            m_ExecutionDelegate = executionDelegate;
        }

        private int m_JobNumber;
        public int JobNumber { get { return m_JobNumber; } }
        /// <summary>
        /// This field is static in a generic class, so each closed type such as Job&lt;int, int&gt;
        /// has its own counter starting at 1. The lock keeps the numbers unique across threads.
        /// </summary>
        private static int m_NextJobNumber = 1;
        private static readonly object s_JobNumberLock = new object();
        private int GetNextJobNumber()
        {
            int jobNumber = 0;
            lock (s_JobNumberLock)
            {
                jobNumber = m_NextJobNumber;
                m_NextJobNumber++;
            }
            return jobNumber;
        }

        private int m_WorkerId;
        /// <summary>
        /// Set by JobExecutor before the job is handed to the thread pool.
        /// </summary>
        public int WorkerId { get { return m_WorkerId; } set { m_WorkerId = value; } }

        private TParameter m_Parameter;
        public TParameter Parameter { get { return m_Parameter; } }

        private TResult m_Result;
        public TResult Result { get { return m_Result; } set { m_Result = value; } }

        private JobExecutionDelegate m_ExecutionDelegate;

        internal void Execute()
        {
            m_ExecutionDelegate(this);
        }

        public override string ToString()
        {
            return "JobNr: " + m_JobNumber + " parameter " + m_Parameter + " result " + m_Result;
        }
    }
}
