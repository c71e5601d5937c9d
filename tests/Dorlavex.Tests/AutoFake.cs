using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;

namespace Dorlavex.Tests
{
    /// <summary>
    /// Interface fake for any interface, internal ones included (by Type): a member given with On answers from its
    /// arguments; any other call answers a default (a further fake for an interface, a finished task, zero, null)
    /// and leaves out parameters at their defaults. Every call is recorded.
    /// </summary>
    internal sealed class AutoFake : RealProxy
    {
        private readonly Dictionary<string, Func<object[], object>> _members = new Dictionary<string, Func<object[], object>>();

        public AutoFake(Type type) : base(type) { }

        public static AutoFake Of<T>() => new AutoFake(typeof(T));

        public object Object => GetTransparentProxy();

        public T As<T>() => (T)GetTransparentProxy();

        public List<(string Member, object[] Args)> Calls { get; } = new List<(string, object[])>();

        public AutoFake On(string member, Func<object[], object> answer)
        {
            _members[member] = answer;
            return this;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            Calls.Add((call.MethodName, call.Args));
            try
            {
                var result = _members.TryGetValue(call.MethodName, out var answer) ? answer(call.Args) : Default(method.ReturnType);
                return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
            catch (Exception exception)
            {
                return new ReturnMessage(exception, call);
            }
        }

        private static object Default(Type type)
        {
            if (type == typeof(void)) return null;
            if (type == typeof(Task)) return Task.CompletedTask;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var resultType = type.GetGenericArguments()[0];
                return typeof(Task).GetMethods().Single(m => m.Name == nameof(Task.FromResult)).MakeGenericMethod(resultType)
                    .Invoke(null, new[] { Default(resultType) });
            }
            if (type.IsInterface) return new AutoFake(type).Object;
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
