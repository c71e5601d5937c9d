/*
 * Exception for a timed-out export, whose message is the Language resource ExportTimeout.
 */
using System;
using Dorlavex.MultiLingual.LanguageResources;
#nullable enable

namespace Dorlavex.Controllers.Exceptions;

public class ExportTimeoutException : System.Exception
{
    public ExportTimeoutException() : base(Language.ExportTimeout)
    {
    }
}
