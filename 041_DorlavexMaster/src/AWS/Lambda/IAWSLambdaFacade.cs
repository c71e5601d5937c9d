/*
 * Invokes Lambda functions synchronously, returning either a raw MemoryStream or a result typed as
 * T.
 */
using System;
using System.IO;

namespace Dorlavex.Master.AWS.Lambda;

public interface IAWSLambdaFacade : IDisposable
{
    MemoryStream InvokeSynchronously(string functionName, object payload);
    T InvokeSynchronously<T>(string functionName, object payload);
}
