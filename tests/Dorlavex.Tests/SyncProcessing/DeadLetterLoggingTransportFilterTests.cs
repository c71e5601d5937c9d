/*
 * Checks that the dead-letter logging filter still passes a received message down the pipe when
 * its body text is not a JSON envelope.
 */
using System.Threading.Tasks;
using Dorlavex.Sync.Processing.Consumers.Infrastructure;
using MassTransit;
using Xunit;

namespace Dorlavex.Tests.SyncProcessing
{
    public class DeadLetterLoggingTransportFilterTests
    {
        [Fact]
        public async Task A_dead_lettered_body_that_is_not_a_json_envelope_is_still_passed_on()
        {
            // The faked body returns plain text in place of an envelope.
            var body = AutoFake.Of<MessageBody>().On("GetString", _ => "not a json envelope");
            var context = AutoFake.Of<ReceiveContext>().On("get_Body", _ => body.Object);
            var next = AutoFake.Of<IPipe<ReceiveContext>>();

            await new DeadLetterLoggingTransportFilter().Send(context.As<ReceiveContext>(), next.As<IPipe<ReceiveContext>>());

            // The test passes only if the filter called Send on the next pipe.
            Assert.Contains(next.Calls, call => call.Member == "Send");
        }
    }
}
