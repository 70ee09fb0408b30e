/*
 * A producer thread adds 20 jobs that each negate their parameter, while the test thread takes 20
 * finished jobs. Every parameter must come back exactly once with its negation; Dictionary.Add
 * throws on a repeated parameter.
 */
using System.Collections.Generic;
using System.Threading;
using TelbeRen.ValiFrame.JobProcessor;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    public class JobExecutorTests
    {
        [Fact]
        public void EveryJobComesBackOnceWithItsResult()
        {
            var executor = new JobExecutor<int, int>(3);
            var producer = new Thread(() =>
            {
                for (int i = 1; i <= 20; i++)
                {
                    // The lambda reads job.Parameter rather than capturing the loop variable i, so
                    // each job negates its own value.
                    executor.AddJob(job => job.Result = -job.Parameter, i);
                }
            });
            producer.Start();

            var results = new Dictionary<int, int>();
            for (int i = 0; i < 20; i++)
            {
                var job = executor.GetFinishedJob();
                results.Add(job.Parameter, job.Result);
            }
            producer.Join();
            executor.Clear();

            Assert.Equal(20, results.Count);
            foreach (var pair in results)
            {
                Assert.Equal(-pair.Key, pair.Value);
            }
        }
    }
}
