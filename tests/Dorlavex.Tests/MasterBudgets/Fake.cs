using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Dorlavex.Tests.MasterBudgets
{
    /// <summary>
    /// Test double for any interface: each call is recorded by method name (properties as
    /// get_Name) and answered by Answer from the method name and arguments.
    /// </summary>
    internal class Fake<T> : RealProxy where T : class
    {
        public Fake(Func<string, object[], object> answer = null) : base(typeof(T))
        {
            Answer = answer ?? ((method, args) => null);
        }

        public T Object => (T)GetTransparentProxy();
        public List<(string Method, object[] Args)> Calls { get; } = new List<(string, object[])>();
        private Func<string, object[], object> Answer { get; }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            Calls.Add((call.MethodName, call.Args));
            try
            {
                return new ReturnMessage(Answer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
            }
            catch (Exception exception)
            {
                return new ReturnMessage(exception, call);
            }
        }
    }
}
