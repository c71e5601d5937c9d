/*
 * Builds the monitor by reflection around a proxy standing in for the job's cancellation token. It
 * registers token sources, starts the monitor and flips the proxy to cancelled, then waits for the
 * cancel to reach the sources. A second test passes Hangfire's own null token and expects the
 * constructor to refuse it.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Dorlavex.Hangfire;
using Xunit;

namespace Dorlavex.Tests.Web.Jobs
{
    /// <summary>
    /// How a cancel in Hangfire reaches a running build, custom action, CRM update or preview job.
    /// </summary>
    public class HangfireCancellationTests
    {
        // Hangfire's IJobCancellationToken, answered at run time (the test project does not
        // compile against Hangfire): ThrowIfCancellationRequested throws once Cancelled is set.
        private sealed class Token : RealProxy
        {
            /// <summary>
            /// The token interface is read from the first parameter of the monitor's first
            /// constructor.
            /// </summary>
            public static readonly Type Interface = typeof(HangfireCancellationMonitor).GetConstructors()[0].GetParameters()[0].ParameterType;
            /// <summary>
            /// Set by the test thread and read in Invoke, which may run on another thread, so
            /// volatile keeps the change visible there.
            /// </summary>
            public volatile bool Cancelled;

            public Token() : base(Interface) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // When answered with an exception message, the call throws
                // OperationCanceledException to its caller.
                if (call.MethodName == "ThrowIfCancellationRequested" && Cancelled)
                    return new ReturnMessage(new OperationCanceledException(), call);
                // ShutdownToken returns CancellationToken.None because a struct result cannot be
                // null; every other member returns null.
                return new ReturnMessage(call.MethodName == "get_ShutdownToken" ? (object)CancellationToken.None : null, null, 0, call.LogicalCallContext, call);
            }
        }

        private static HangfireCancellationMonitor Monitor(object token) =>
            (HangfireCancellationMonitor)typeof(HangfireCancellationMonitor).GetConstructors()[0].Invoke(new[] { token });

        [Fact]
        public void A_cancelled_job_cancels_every_registered_source()
        {
            var token = new Token();
            var first = new CancellationTokenSource();
            var second = new CancellationTokenSource();
            using (var monitor = Monitor(token.GetTransparentProxy()))
            {
                monitor.RegisterCancellationTokenSource(first);
                monitor.RegisterCancellationTokenSource(second);
                monitor.Start();
                Assert.False(first.IsCancellationRequested);

                token.Cancelled = true;

                // The cancel may arrive later, so the test waits up to five seconds for the second
                // source before checking the first.
                Assert.True(second.Token.WaitHandle.WaitOne(TimeSpan.FromSeconds(5)));
                Assert.True(first.IsCancellationRequested);
            }
        }

        [Fact]
        public void The_null_token_is_refused()
        {
            var type = Token.Interface.Assembly.GetType("Hangfire.JobCancellationToken");
            // Null is looked up first as a static property, then as a static field.
            var nullToken = type.GetProperty("Null")?.GetValue(null) ?? type.GetField("Null")?.GetValue(null);

            // Reflection wraps the constructor's ArgumentNullException in a
            // TargetInvocationException.
            var error = Assert.Throws<System.Reflection.TargetInvocationException>(() => Monitor(nullToken));
            Assert.IsType<ArgumentNullException>(error.InnerException);
        }
    }
}
