/*
 * Immutable positional record that wraps one webhook string and compares by value.
 */
namespace ConsoleCore.Configuration
{
    public record FeedbackConfiguration(string SlackWebhook);
}
