/*
 * Collects the error messages of failed Results, ignores successes, and formats the messages under
 * a prefix, one per line. Instances come only from the From factories, and Concat adds to the same
 * instance and returns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Shared.Extensions;

namespace Dorlavex.Master.Databases.Edit;

public class ResultErrors
{
    public bool IsEmpty => !Errors.Any();
    public IEnumerable<string> Values => Errors.AsReadOnly();
    
    private List<string> Errors { get; } = new();

    private ResultErrors()
    {
    }

    private void Add(Result result)
    {
        if (result.IsFailure)
            Errors.Add(result.Error);
    }

    public ResultErrors Concat<T>(IEnumerable<Result<T>> results)
    {
        results.ForEach(result => Add(result));
        return this;
    }

    /// <summary>
    /// With no errors, the message is only the header line followed by a newline.
    /// </summary>
    public string InvalidStateMessage(string prefix)
    {
        return $"{prefix} was invalid for the following reason(s):{Environment.NewLine}" +
               string.Join(Environment.NewLine, Errors);
    }

    public string FailureMessage(string prefix)
    {
        return $"{prefix} failed for the following reason(s):{Environment.NewLine}" +
               string.Join(Environment.NewLine, Errors);
    }

    /// <summary>
    /// Converts each typed Result to a plain Result so that both factories share one path.
    /// </summary>
    public static ResultErrors From<T>(params Result<T>[] results)
    {
        return From(results.Select(result => (Result)result).ToArray());
    }

    public static ResultErrors From(params Result[] results)
    {
        var resultErrors = new ResultErrors();
        results.ForEach(result => resultErrors.Add(result));
        return resultErrors;
    }
}
