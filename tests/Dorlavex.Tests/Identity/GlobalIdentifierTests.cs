/*
 * Tests how integer ids and their Guid forms convert through GlobalIdentifier,
 * Identifier<DatabaseId, DatabaseGuid>, the JSON converters and the type converter that binds
 * route values. A stub lookup maps one user and one database between the two forms.
 * AsSerializerSettings turns that lookup into Json.NET settings, and the attributes on Request
 * choose the converter for each int property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorlavex.Identity;
using Newtonsoft.Json;
using Xunit;

namespace Dorlavex.Tests.Identity
{
    public class GlobalIdentifierTests
    {
        const string UserGuidText = "6f1c2a9e-5b7d-4c3e-9a12-0d4b8e7f3a21";
        const string DatabaseGuidText = "0b8e4a1c-2d3f-4e5a-8b6c-7d9e0f1a2b3c";

        // A lookup with one known user and one known database, as the Master lookup would hold them.
        class Lookup : IGlobalIdentifierLookup, IIdentifierLookup<DatabaseId, DatabaseGuid>
        {
            /// <summary>
            /// Users map only 7 to UserGuidText and back. Any other number travels as its decimal
            /// text, and text that is neither that Guid nor an integer throws.
            /// </summary>
            public int ToID<T>(string value) where T : IGlobalIdentifiable<T, int>
                => value == UserGuidText ? 7 : int.TryParse(value, out var i) ? i : throw new ArgumentException(value);
            public string ToGlobalId<T>(int value) where T : IGlobalIdentifiable<T, int>
                => value == 7 ? UserGuidText : value.ToString();
            public bool IsExpectedFormat<T>(string globalIdentifier) where T : IGlobalIdentifiable<T, int>
                => Guid.TryParse(globalIdentifier, out _);
            /// <summary>
            /// The database side knows only id 3 and its Guid, and any other value throws.
            /// </summary>
            public DatabaseId GlobalToOrdinal(DatabaseGuid global) => global.Value == Guid.Parse(DatabaseGuidText) ? DatabaseId.From(3) : throw new ArgumentException();
            public DatabaseGuid OrdinalToGlobal(DatabaseId ordinal) => ordinal.Value == 3 ? DatabaseGuid.From(Guid.Parse(DatabaseGuidText)) : throw new ArgumentException();
            public IIdentifierLookup<UserId, UserGuid> UserIdLookup => null;
            public Format UserIdWriteFormat => Format.Global;
            public IIdentifierLookup<DatabaseId, DatabaseGuid> DatabaseIdLookup => this;
            /// <summary>
            /// This format is settable, unlike the others, so one test can switch database ids to
            /// ordinal output.
            /// </summary>
            public Format DatabaseIdWriteFormat { get; set; } = Format.Global;
            public IIdentifierLookup<StatementId, StatementGuid> StatementIdLookup => null;
            public Format StatementIdWriteFormat => Format.Ordinal;
        }

        class Request
        {
            [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
            public int OwnerID { get; set; }
            [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
            public int? ModifiedByID { get; set; }
            [JsonConverter(typeof(GlobalIdentifierListConverter<UserId>))]
            public IEnumerable<int> Users { get; set; }
            public Identifier<DatabaseId, DatabaseGuid> Database { get; set; }
        }

        [Theory]
        [InlineData("42")]
        [InlineData("0")]
        [InlineData(UserGuidText)]
        public void Accepts_ints_and_guids(string raw) => Assert.Equal(raw, GlobalIdentifier.From(raw).Value);

        [Theory]
        [InlineData("abc")]
        [InlineData("")]
        [InlineData("4.2")]
        public void Rejects_anything_else(string raw) => Assert.ThrowsAny<Exception>(() => GlobalIdentifier.From(raw));

        [Fact]
        public void Round_trips_ids_through_their_global_form()
        {
            var settings = new Lookup().AsSerializerSettings();
            var json = JsonConvert.SerializeObject(new Request
            {
                OwnerID = 7,
                ModifiedByID = null,
                Users = new[] { 7, 9 },
                Database = new Identifier<DatabaseId, DatabaseGuid>.Ordinal(DatabaseId.From(3)),
            }, settings);

            // With DatabaseIdWriteFormat Global, ordinal 3 is written as its Guid and user 7
            // becomes UserGuidText. User 9 is written as the string "9", and the null ModifiedByID
            // stays null.
            Assert.Equal($"{{\"OwnerID\":\"{UserGuidText}\",\"ModifiedByID\":null,\"Users\":[\"{UserGuidText}\",\"9\"],\"Database\":\"{DatabaseGuidText}\"}}", json);

            var back = JsonConvert.DeserializeObject<Request>(json, settings);
            Assert.Equal(7, back.OwnerID);
            Assert.Null(back.ModifiedByID);
            Assert.Equal(new[] { 7, 9 }, back.Users);
            // User ids come back as 7 and 9, but the database comes back as the Global variant,
            // since the JSON held only its Guid.
            Assert.Equal(DatabaseGuid.From(Guid.Parse(DatabaseGuidText)), Assert.IsType<Identifier<DatabaseId, DatabaseGuid>.Global>(back.Database).Value);
        }

        [Fact]
        public void Writes_identifiers_in_the_configured_format()
        {
            var lookup = new Lookup { DatabaseIdWriteFormat = Format.Ordinal };
            var global = new Identifier<DatabaseId, DatabaseGuid>.Global(DatabaseGuid.From(Guid.Parse(DatabaseGuidText)));
            // An unset OwnerID is written as "0" and an empty list as []. The Global database
            // value is turned into ordinal "3" because the format is now Ordinal.
            Assert.Equal("{\"OwnerID\":\"0\",\"ModifiedByID\":null,\"Users\":[],\"Database\":\"3\"}",
                JsonConvert.SerializeObject(new Request { Users = new int[0], Database = global }, lookup.AsSerializerSettings()));
        }

        [Fact]
        public void Disabled_converters_pass_ints_through()
        {
            var settings = new JsonSerializerSettings().WithDisabledGlobalIdentifierJsonConverters();
            var json = JsonConvert.SerializeObject(new Request { OwnerID = 7, ModifiedByID = 8, Users = new[] { 9 } }, settings);
            // With the converters disabled, the attributed ints are written as plain JSON numbers,
            // and reading back keeps 8.
            Assert.Equal("{\"OwnerID\":7,\"ModifiedByID\":8,\"Users\":[9],\"Database\":null}", json);
            Assert.Equal(8, JsonConvert.DeserializeObject<Request>(json, settings).ModifiedByID);
        }

        [Fact]
        public void A_serializer_without_the_converters_fails_loudly()
        {
            // Serializing with no settings throws ApplicationException, so nothing is written when
            // the converters were never configured.
            Assert.Throws<ApplicationException>(() => JsonConvert.SerializeObject(new Request { OwnerID = 7 }));
        }

        [Fact]
        public void An_unexpected_int_is_refused_when_no_lookup_is_allowed()
        {
            var lookup = new Lookup();
            Assert.Equal(7, GlobalIdentifier.From(UserGuidText).ToId<UserId>(lookup, "test", allowNoLookup: false));
            Assert.Equal(0, GlobalIdentifier.From("0").ToId<UserId>(lookup, "test", allowNoLookup: false));
            Assert.Equal(5, GlobalIdentifier.From("5").ToId<UserId>(lookup, "test"));
            // The Guid resolves to 7 through the lookup, and "0" gives 0 even with allowNoLookup
            // false. "5" gives 5 by default but throws ArgumentException once allowNoLookup is
            // false.
            Assert.Throws<ArgumentException>(() => GlobalIdentifier.From("5").ToId<UserId>(lookup, "test", allowNoLookup: false));
        }

        [Theory]
        [InlineData("42", typeof(Identifier<DatabaseId, DatabaseGuid>.Ordinal))]
        [InlineData(DatabaseGuidText, typeof(Identifier<DatabaseId, DatabaseGuid>.Global))]
        public void Route_values_bind_to_identifiers(string raw, Type expected)
        {
            var converter = TypeDescriptor.GetConverter(typeof(Identifier<DatabaseId, DatabaseGuid>));
            // The type converter picks the variant from the text: an integer gives Ordinal and a
            // Guid gives Global.
            Assert.IsType(expected, converter.ConvertFrom(raw));
        }

        [Fact]
        public void A_negative_id_parses_to_nothing_rather_than_throwing()
        {
            Assert.True(UserId.MaybeParse("-5").HasNoValue);
            Assert.True(DatabaseId.MaybeParse("-5").HasNoValue);
            Assert.True(StatementId.MaybeParse("-5").HasNoValue);
        }

        [Fact]
        public void Route_values_that_are_neither_form_are_refused()
        {
            var converter = TypeDescriptor.GetConverter(typeof(Identifier<DatabaseId, DatabaseGuid>));
            var e = Assert.ThrowsAny<Exception>(() => converter.ConvertFrom("abc"));
            // The converter may wrap the failure, so the inner exception is checked when present;
            // either way the cause must be ArgumentException.
            Assert.IsType<ArgumentException>(e.InnerException ?? e);
        }
    }
}
