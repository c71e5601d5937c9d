using Shared.CQS;

namespace Dorlavex.SharedModels
{
    /// <summary>
    /// Lets the command through to the wrapped handler only when the requesting user is authorised
    /// for the one profile setting given; otherwise Authorise throws and the command never runs.
    /// </summary>
    public class AuthoriseUserForSingleProfileSettingDecorator<TCommand> : ICommandHandler<TCommand>
    {
        public AuthoriseUserForSingleProfileSettingDecorator(ICommandHandler<TCommand> decorated, IAuthorisationRequestor authorisationRequestor, string profileSetting)
        {
            Decorated = decorated;
            AuthorisationRequestor = authorisationRequestor;
            ProfileSetting = profileSetting;
        }

        private ICommandHandler<TCommand> Decorated { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private string ProfileSetting { get; }

        public void Handle(TCommand command)
        {
            AuthorisationRequestor.Authorise(ProfileSetting);
            Decorated.Handle(command);
        }
    }
}
