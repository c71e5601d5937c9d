using Shared.CQS;

namespace Dorlavex.SharedModels
{
    /// <summary>
    /// Answers the query through the wrapped handler only when the requesting user is authorised
    /// for the one profile setting given; otherwise Authorise throws and the query never runs.
    /// </summary>
    public class AuthoriseUserForSingleProfileSettingDecoratorQuery<TQuery, TResponse> : IQueryHandler<TQuery, TResponse>
        where TQuery : IQuery<TResponse>
    {
        public AuthoriseUserForSingleProfileSettingDecoratorQuery(IQueryHandler<TQuery, TResponse> decorated, IAuthorisationRequestor authorisationRequestor, string profileSetting)
        {
            Decorated = decorated;
            AuthorisationRequestor = authorisationRequestor;
            ProfileSetting = profileSetting;
        }

        private IQueryHandler<TQuery, TResponse> Decorated { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private string ProfileSetting { get; }

        public TResponse Handle(TQuery query)
        {
            AuthorisationRequestor.Authorise(ProfileSetting);
            return Decorated.Handle(query);
        }
    }
}
