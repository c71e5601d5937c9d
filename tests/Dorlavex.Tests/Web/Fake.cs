using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// Interface fake for the web tests: each member the code under test calls is answered by name;
    /// any other call fails the test.
    /// </summary>
    internal sealed class Fake<T> : RealProxy where T : class
    {
        private readonly Dictionary<string, Func<object[], object>> _members = new Dictionary<string, Func<object[], object>>();

        public Fake() : base(typeof(T)) { }

        public T Object => (T)GetTransparentProxy();

        public Fake<T> On(string member, Func<object[], object> answer)
        {
            _members[member] = answer;
            return this;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            if (!_members.TryGetValue(call.MethodName, out var answer))
                throw new NotSupportedException($"{typeof(T).Name}.{call.MethodName} was not expected");
            return new ReturnMessage(answer(call.Args), null, 0, call.LogicalCallContext, call);
        }
    }
}
