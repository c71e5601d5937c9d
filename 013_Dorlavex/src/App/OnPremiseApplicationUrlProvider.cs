using System;
using Dorlavex.Master.Repositories;
using Shared.App;

namespace Dorlavex.App
{
    /// <summary>
    /// Provides the correct url for an on premise instance
    /// </summary>
    public class OnPremiseApplicationUrlProvider : IApplicationUrlProvider
    {
        private readonly Lazy<string> _lazyApplicationUrl;

        public OnPremiseApplicationUrlProvider(ISystemSettingRepository systemSettingRepository)
        {
            // The setting is read once, on first access, and then reused.
            _lazyApplicationUrl = new Lazy<string>(() => systemSettingRepository.Application_Url);
        }

        /// <inheritdoc />
        public string ApplicationUrl => _lazyApplicationUrl.Value;
    }
}
