using Dorlavex.Master.Entities;
using Dorlavex.Master.Settings;
using Dorlavex.Identity;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Shared.App.Session;

namespace Dorlavex.Controllers.API.Rebates
{
    public class DorlavexRebatesWebClient : IDorlavexRebatesWebClient
    {
        private readonly IUserIdentifierProvider _userIdentifierProvider;
        private readonly IConnectionStrings _connectionStrings;
        private readonly IOrganisation _organisation;
        private readonly IDorlavexRebatesWebUrlSetting _urlSetting;
        private readonly ISubdomainProvider _subdomainProvider;

        /// <summary>
        /// A lazy HttpClient shared by all requests.
        /// </summary>
        private static Lazy<HttpClient> LazyHttpClient { get; } = new Lazy<HttpClient>(() => new HttpClient());

        public DorlavexRebatesWebClient(IDorlavexRebatesWebUrlSetting urlSetting, IUserIdentifierProvider userIdentifierProvider, IConnectionStrings connectionStrings, IOrganisation organisation, ISubdomainProvider subdomainProvider)
        {
            _urlSetting = urlSetting;
            _connectionStrings = connectionStrings;
            _organisation = organisation;
            _subdomainProvider = subdomainProvider;
            _userIdentifierProvider = userIdentifierProvider;
        }

        public async Task<string> SendRequest(HttpRequestMessage originalRequest)
        {
            var apiUrl = new Uri(new Uri(GetDorlavexRebatesWebUrl()), "rebates/api/graphql");

            var request = new HttpRequestMessage(HttpMethod.Post, apiUrl)
            {
                Content = await CreateContent(originalRequest)
            };

            var response = await LazyHttpClient.Value.SendAsync(request);
            return await response.Content.ReadAsStringAsync();
        }

        public bool ShouldProxyToDorlavexRebatesWeb()
        {
            return IsDebug() && !string.IsNullOrEmpty(GetDorlavexRebatesWebUrl());
        }

        private static async Task<HttpContent> CloneCurrentRequestContent(HttpRequestMessage originalRequest)
        {
            (await originalRequest.Content.ReadAsStreamAsync()).Seek(0, SeekOrigin.Begin);
            var content = new StringContent(await originalRequest.Content.ReadAsStringAsync(), Encoding.UTF8, "application/json");
            return content;
        }

        private static bool IsDebug()
        {
#if DEBUG
            return true;
#else
            return false;
#endif
        }

        private async Task<HttpContent> CreateContent(HttpRequestMessage originalRequest)
        {
            var clonedContent = await CloneCurrentRequestContent(originalRequest);

            clonedContent.Headers.Add("X-Dorlavex-MasterConnectionString", _connectionStrings.MasterConnectionString);
            clonedContent.Headers.Add("X-Dorlavex-RebatesConnectionString", _connectionStrings.RebatesConnectionString);
            clonedContent.Headers.Add("X-Dorlavex-OrganisationID", _organisation.ID.Value.ToString());
            clonedContent.Headers.Add("X-Dorlavex-Subdomain", _subdomainProvider.Subdomain?.Value);
            clonedContent.Headers.Add("X-Dorlavex-UserId", _userIdentifierProvider.UserIdentifier.ID.ToString());
            clonedContent.Headers.Add("X-Dorlavex-Username", _userIdentifierProvider.UserIdentifier.Username);

            return clonedContent;
        }

        private string GetDorlavexRebatesWebUrl()
        {
            return _urlSetting.Value;
        }
    }
}
