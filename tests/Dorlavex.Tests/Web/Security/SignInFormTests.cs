/*
 * Binds a posted form into SignInModel through DefaultModelBinder. It then checks that turning the
 * empty posted user name into a Username value object fails with the user name's own validation
 * message.
 */
using System.Collections.Specialized;
using System.Globalization;
using System.Web.Mvc;
using Dorlavex.Master.Values;
using Dorlavex.Models.Security;
using Xunit;

namespace Dorlavex.Tests.Web.Security
{
    /// <summary>
    /// The sign-in form as MVC binds it for SecurityController.SignIn, which makes the Username from the posted name.
    /// </summary>
    public class SignInFormTests
    {
        [Fact]
        public void An_empty_user_name_gets_the_user_name_s_own_message()
        {
            // The password is filled, so the user name is the only empty field.
            var form = new NameValueCollection { ["Username"] = "", ["Password"] = "secret" };
            var binding = new ModelBindingContext
            {
                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(SignInModel)),
                ValueProvider = new NameValueCollectionValueProvider(form, CultureInfo.InvariantCulture)
            };
            // An empty ControllerContext is enough here, since the values come from the form's
            // value provider.
            var model = (SignInModel)new DefaultModelBinder().BindModel(new ControllerContext(), binding);

            var refused = Assert.Throws<Vogen.ValueObjectValidationException>(() => Username.From(model.Username));
            Assert.Equal("Username cannot be empty.", refused.Message);
        }
    }
}
