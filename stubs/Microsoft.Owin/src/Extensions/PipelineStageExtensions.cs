// Stand-in for Microsoft.Owin's PipelineStage and UseStageMarker: marks the System.Web stage at which the middleware
// added so far runs. The host puts its marker action in the builder's properties; without a host it does nothing.
using System;

namespace Owin
{
    public enum PipelineStage
    {
        Authenticate,
        PostAuthenticate,
        Authorize,
        PostAuthorize,
        ResolveCache,
        PostResolveCache,
        MapHandler,
        PostMapHandler,
        AcquireState,
        PostAcquireState,
        PreHandlerExecute,
    }

    public static class PipelineStageExtensions
    {
        public static IAppBuilder UseStageMarker(this IAppBuilder app, PipelineStage stage)
        {
            if (app.Properties.TryGetValue("integratedpipeline.StageMarker", out var marker) && marker is Action<IAppBuilder, string> addMarker)
            {
                addMarker(app, stage.ToString());
            }
            return app;
        }
    }
}
