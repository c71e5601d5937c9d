// Stand-in for Swashbuckle.Core: the settings EnableSwagger's callback fills in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http.Description;
using Swashbuckle.Swagger;

namespace Swashbuckle.Application
{
    public class SwaggerDocsConfig
    {
        internal Func<ApiDescription, string, bool> VersionSupportResolver { get; private set; } = (description, version) => true;

        internal VersionInfoBuilder VersionInfo { get; } = new VersionInfoBuilder();

        internal IList<IOperationFilter> OperationFilters { get; } = new List<IOperationFilter>();

        internal bool Indented { get; private set; }

        /// <summary>
        /// This default keeps only scheme, host and port, unlike Swashbuckle, whose default
        /// resolver also appends the virtual path root and honours forwarded headers.
        /// </summary>
        internal Func<HttpRequestMessage, string> RootUrlResolver { get; private set; } =
            request => request.RequestUri.GetLeftPart(UriPartial.Authority);

        public void MultipleApiVersions(Func<ApiDescription, string, bool> versionSupportResolver, Action<VersionInfoBuilder> configure)
        {
            VersionSupportResolver = versionSupportResolver;
            configure(VersionInfo);
        }

        public void OperationFilter<TFilter>()
            where TFilter : IOperationFilter, new()
        {
            OperationFilters.Add(new TFilter());
        }

        public void PrettyPrint()
        {
            Indented = true;
        }

        public void RootUrl(Func<HttpRequestMessage, string> rootUrlResolver)
        {
            RootUrlResolver = rootUrlResolver;
        }
    }
}
