/*
 * Exception for a failed query custom action. It keeps the action and, optionally, the entity
 * codes that failed, each paired with its own exception.
 */
using Dorlavex.Master.Models;
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Exceptions;

public class QueryCustomActionException : Exception
{
    /// <summary>
    /// The property initializer runs before this body, so a null argument keeps the empty list
    /// rather than setting null.
    /// </summary>
    public QueryCustomActionException(CustomAction customAction, List<(string EntityCode, Exception Exception)> errorEntityCodes = null)
    {
        ErrorEntityCodes = errorEntityCodes ?? ErrorEntityCodes;
        CustomAction = customAction;
    }

    /// <summary>
    /// ErrorEntityCodes stays an empty list here. Only the inner exception records the failure.
    /// </summary>
    public QueryCustomActionException(CustomAction customAction, Exception innerException) : base(innerException.Message, innerException)
    {
        CustomAction = customAction;
    }

    public CustomAction CustomAction { get; private set; }
    public List<(string EntityCode, Exception Exception)> ErrorEntityCodes { get; private set; } = new List<(string EntityCode, Exception Exception)>();
}
