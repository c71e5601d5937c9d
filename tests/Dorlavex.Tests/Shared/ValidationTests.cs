/*
 * Tests the validation chain, model annotations, message collections and the combining of failed
 * results. Check is a stub validation that returns one message per string it was given and records
 * that it ran, which shows whether the chain reached it. Model carries two annotations with the
 * same error key, so model validation output is checked by property name. A chain starts with
 * StartNew, takes steps in order through With, WithCritical or WithModelValidation, and is
 * finished with Build. It then either returns its messages or throws NotValidException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using CSharpFunctionalExtensions;
using Shared.Exceptions;
using Shared.Validation;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class ValidationTests
    {
        private class Check : IValidation
        {
            private readonly string[] values;
            public Check(params string[] values) { this.values = values; }
            public bool Ran { get; private set; }
            public IEnumerable<Message> ValidateAndReturnMessages()
            {
                Ran = true;
                // Ran is set as soon as the method is called, not when the lazy Select is
                // enumerated, so it records that the chain asked for messages.
                return values.Select(v => new Message("Name", v));
            }
        }

        private class Model
        {
            [Required(ErrorMessage = "REQUIRED_PROPERTY")]
            public string Name { get; set; }

            /// <summary>
            /// Required never fails on a Guid, because a Guid cannot be null. RequireNonDefault is
            /// used so that Guid.Empty fails.
            /// </summary>
            [RequireNonDefault(ErrorMessage = "REQUIRED_PROPERTY")]
            public Guid DesignID { get; set; }
        }

        [Fact]
        public void Chain_gathers_messages_and_a_failed_critical_check_stops_it()
        {
            var later = new Check("LATER");
            // A's message is kept, CRITICAL fails and its message is kept, and the chain stops
            // there, so the later check never runs.
            var messages = new ValidationChainBuilder().StartNew()
                .With(new Check("A"))
                .WithCritical(new Check("CRITICAL"))
                .With(later)
                .Build()
                .ValidateAndReturnMessages();

            Assert.Equal(new[] { "A", "CRITICAL" }, messages.Select(m => m.Value));
            Assert.False(later.Ran);
        }

        [Fact]
        public void Chain_throws_not_valid_with_model_annotation_messages()
        {
            var chain = new ValidationChainBuilder().StartNew()
                .WithCritical(new Check())
                .WithModelValidation(new Model { DesignID = Guid.Empty })
                .Build();

            var ex = Assert.Throws<NotValidException>(() => chain.ValidateAndThrow());
            // The properties are sorted before comparing, so the order of the annotation results
            // does not matter.
            Assert.Equal(new[] { "DesignID", "Name" }, ex.Report.Messages.Select(m => m.Property).OrderBy(p => p));
            Assert.All(ex.Report.Messages, m => Assert.Equal("REQUIRED_PROPERTY", m.Value));
        }

        [Fact]
        public void Valid_model_and_passing_checks_do_not_throw()
        {
            new ValidationChainBuilder().StartNew()
                .WithModelValidation(new Model { Name = "n", DesignID = Guid.NewGuid() })
                .With(new Check())
                .Build()
                .ValidateAndThrow();
        }

        [Theory]
        [InlineData("sales", true)]
        [InlineData("SALES", true)]
        [InlineData("sale", false)]
        [InlineData(null, false)]
        public void CaseInsensitiveContains(string value, bool expected)
        {
            // The set holds a null entry, yet a null value must give false. Matching ignores
            // letter case but not missing letters.
            Assert.Equal(expected, ValidationUtilities.CaseInsensitiveContains(new HashSet<string> { "Sales", null }, value));
        }

        [Fact]
        public void Message_collection_keeps_warnings_apart_from_errors()
        {
            // The third argument marks a message as a warning. Warnings alone leave IsValid true,
            // and any error makes it false.
            var collection = new MessageCollection(new Message("A", "W", true), new Message("B", "E"));
            Assert.False(collection.IsValid);
            Assert.Equal("W", collection.Warnings.Single().Value);
            Assert.True(new MessageCollection(new Message("A", "W", true)).IsValid);
        }

        [Fact]
        public void Combining_failed_results_joins_their_messages()
        {
            // Combine keeps the failures' messages in array order and passes over the success
            // between them.
            var combined = new[]
            {
                CSharpFunctionalExtensions.Result.Failure<int, MessageCollection>(new MessageCollection(new Message("A", "NOT_UNIQUE"))),
                CSharpFunctionalExtensions.Result.Success<int, MessageCollection>(1),
                CSharpFunctionalExtensions.Result.Failure<int, MessageCollection>(new MessageCollection(new Message("B", "INVALID_VALUE"))),
            }.Combine();

            Assert.Equal(new[] { "A", "B" }, combined.Error.Messages.Select(m => m.Property));
        }
    }
}
