/*
 * Lets a message reach the wrapped consumer only when both its processable entity and its task
 * exist in the database. If either is missing, the decoratee is not called. Instead the subclass's
 * NotifyIssueForSession gets a text naming each missing record, and the subclass also supplies the
 * entity label. On the first delivery (retry attempt 0) a missing task is looked up again up to
 * NumRetries times, waiting RetryDelay before each lookup. On redeliveries the task is looked up
 * only once. The entity is always looked up once, without retries.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using MassTransit;
using NLog;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Contracts;
using Dorlavex.Sync.Processing.Scheduling;

namespace Dorlavex.Sync.Processing.Preconsume
{
    abstract class CriticalEntitiesExistenceCheckDecorator<TProcessableEntity, TTaskEntity, TMessage> : IMessageConsumer<TMessage>
        where TProcessableEntity : class, IProcessableEntity
        where TTaskEntity : class, ISyncProcessingTaskEntity
        where TMessage : class, IMessage
    {
        public CriticalEntitiesExistenceCheckDecorator(
            IMessageConsumer<TMessage> decoratee,
            IDbSet<TProcessableEntity> processableEntities,
            IDbSet<TTaskEntity> taskEntities,
            ITaskNotFoundRetrySettings taskNotFoundRetrySettings
        )
        {
            Decoratee = decoratee;
            ProcessableEntities = processableEntities;
            TaskEntities = taskEntities;
            TaskNotFoundRetrySettings = taskNotFoundRetrySettings;
        }

        private IMessageConsumer<TMessage> Decoratee { get; }
        private IDbSet<TProcessableEntity> ProcessableEntities { get; }
        private IDbSet<TTaskEntity> TaskEntities { get; }
        private ITaskNotFoundRetrySettings TaskNotFoundRetrySettings { get; }

        public async Task Consume(TMessage message, ConsumeContext consumeContext)
        {
            // Looked up once; a missing entity is never retried.
            var derivedEntity = ProcessableEntities.Find(message.EntityID);
            // Intra-consumer retries are used only on the first delivery, when the retry attempt
            // is 0.
            var task = await FetchTaskEntity(message.TaskID, consumeContext.GetRetryAttempt() == 0);

            if (derivedEntity != null && task != null)
            {
                await Decoratee.Consume(message, consumeContext);
                return;
            }

            // With both missing and label "Item", the detail becomes "Item 5 was not found. Item
            // task 9 was not found."
            var reasons = new List<string>();
            var friendlyEntityType = GetFriendlyEntityType();

            if (derivedEntity == null)
                reasons.Add($"{friendlyEntityType} {message.EntityID} was not found.");

            if (task == null)
                reasons.Add($"{friendlyEntityType} task {message.TaskID} was not found.");

            await NotifyIssueForSession(message, consumeContext, string.Join(" ", reasons));
        }

        /// <summary>
        /// Label used at the start of each reason sentence.
        /// </summary>
        protected abstract string GetFriendlyEntityType();

        /// <summary>
        /// Called instead of the decoratee when the entity or task is missing, with the joined
        /// reasons as issueDetail.
        /// </summary>
        protected abstract Task NotifyIssueForSession(TMessage messageBeingConsumed, ConsumeContext consumeContext, string issueDetail);

        /// <summary>
        /// Without retries this is a single Find.
        /// </summary>
        private async Task<TTaskEntity> FetchTaskEntity(long taskId, bool withIntraConsumerRetries = false)
        {
            var task = TaskEntities.Find(taskId);

            if (!withIntraConsumerRetries)
            {
                return task;
            }

            var taskNotFoundRetryAttempt = 0;

            // NumRetries 3 with the task appearing on the second retry gives two delays and two
            // extra lookups; NumRetries 0 skips the loop.
            while (task == null && taskNotFoundRetryAttempt < TaskNotFoundRetrySettings.NumRetries)
            {
                await Task.Delay(TaskNotFoundRetrySettings.RetryDelay);

                taskNotFoundRetryAttempt++;
                task = TaskEntities.Find(taskId);
            }

            // Logs only when a retry, not the first lookup, found the task.
            if (taskNotFoundRetryAttempt > 0 && task != null)
            {
                Logger.Info(
                    "{taskType} initially not found, fetched after {taskNotFoundRetryAttempt} retry attempt(s).",
                    typeof(TTaskEntity).Name,
                    taskNotFoundRetryAttempt
                );
            }

            return task;
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
