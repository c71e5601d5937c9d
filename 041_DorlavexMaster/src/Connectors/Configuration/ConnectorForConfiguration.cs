/*
 * Builds and holds a connector together with its latest version's comment, bundle, channel, branch
 * and parsed configuration. The static map builds this model from four sources: a stored connector
 * with its latest version, a combined DTO, a request DTO, or a request applied onto a previous
 * model. Each path first parses the configuration string with GetConfigurationModel. Only after
 * that succeeds does it create the value objects inside MapTry or Result.Try, so an exception from
 * a From factory becomes a failed Result instead of escaping. Models built from a request start
 * with ConnectorId.None and ConnectorVersionId.None, and UpdateID and UpdateVersionID fill those
 * in afterwards.
 */
using System;
using System.Linq;
using CSharpFunctionalExtensions;
using Shared.Models;
using Newtonsoft.Json.Linq;
using Dorlavex.ETL.Connectors;
using Dorlavex.ETL.Connectors.Configuration;
using Dorlavex.ETL.Solutions;

namespace Dorlavex.Master.Connectors.Configuration;

/// <summary>
/// Only ID and LatestVersionID can change after construction, through UpdateID and UpdateVersionID;
/// every other property is init-only, so an edit produces a new instance through one of the With
/// overloads, which keep ID, Schedule and SolutionID and reset the version ID to None.
/// </summary>
public class ConnectorForConfiguration
{
    public ConnectorForConfiguration(
        ConnectorId id,
        ConnectorName name,
        ConnectorDescription description,
        Maybe<Shared.Models.Schedule> schedule,
        Maybe<SolutionId> solutionId,
        ConnectorVersionId versionId,
        Maybe<ConnectorComment> comment,
        BundleName bundle,
        ChannelName channel,
        BranchName branch,
        IConnectorConfiguration configuration)
    {
        ID = id;
        Name = name;
        Description = description;
        Schedule = schedule;
        SolutionID = solutionId;
        LatestVersionID = versionId;
        Comment = comment;
        BundleName = bundle;
        ChannelName = channel;
        BranchName = branch;
        Configuration = configuration;
    }

    // Connector name
    public ConnectorName Name { get; init; }

    // Connector description
    public ConnectorDescription Description { get; init; }

    // Connector schedule
    public Maybe<Schedule> Schedule { get; init; }

    // Connector solutionId
    public Maybe<SolutionId> SolutionID { get; init; }

    // Connector ID
    public ConnectorId ID { get; private set; }

    // Latest version id
    public ConnectorVersionId LatestVersionID { get; private set; }

    // Latest version comment
    public Maybe<ConnectorComment> Comment { get; init; }

    // Latest version bundle name
    public BundleName BundleName { get; init; }

    // Latest version channel name
    public ChannelName ChannelName { get; init; }

    // Latest version branch name
    public BranchName BranchName { get; init; }

    // Latest version configuration
    public IConnectorConfiguration Configuration { get; init; }

    // Updates the ID for the connector for new connectors once created by the repository
    public void UpdateID(ConnectorId id)
    {
        // Can only update ID for the model if it is a new connector
        if (ID != ConnectorId.None)
        {
            // Once an ID other than ConnectorId.None is set it can never be replaced; only a model
            // built with None, as ToModel from a ConnectorRequestDto does, accepts a new ID.
            throw new InvalidOperationException("Cannot update the ID of an existing connector.");
        }

        ID = id;
    }

    // Updates the ID for the previous version
    public void UpdateVersionID(ConnectorVersionId id)
    {
        // Unlike UpdateID there is no guard here, so any version ID, including one already set, is
        // overwritten.
        LatestVersionID = id;
    }

    // Used for connector version edits
    public ConnectorForConfiguration With(
        ConnectorName name,
        ConnectorDescription description,
        Maybe<ConnectorComment> comment,
        BundleName bundle,
        ChannelName channel,
        BranchName branch,
        IConnectorConfiguration configuration) =>
        new(
            ID,
            name,
            description,
            Schedule,
            SolutionID,
            ConnectorVersionId.None,
            comment,
            bundle,
            channel,
            branch,
            configuration);

    // Used for saving scheduled tigger additions
    public ConnectorForConfiguration With(Maybe<ConnectorComment> comment, BundleName bundle, ChannelName channel, BranchName branch, IConnectorConfiguration configuration) =>
        new(
            ID,
            Name,
            Description,
            Schedule,
            SolutionID,
            ConnectorVersionId.None,
            comment,
            bundle,
            channel,
            branch,
            configuration);
}

/// <summary>
/// Every builder parses the configuration first, so malformed JSON returns a failure before any
/// value object is constructed.
/// </summary>
public static class ConnectorForConfigurationMap
{
    // This will only return failures from the JSON parsing side
    public static Result<ConnectorForConfiguration> Create(Dorlavex.Master.Models.DorlavexConnect connector, Dorlavex.Master.Models.DorlavexConnectVersion connectorLatestVersion)
    {
        // A parse failure is already a failed Result here; MapTry below runs its lambda only when
        // parsing succeeded.
        var model = GetConfigurationModel(connectorLatestVersion.Configuration);

        // MapTry turns any exception thrown by the From factories or Schedule.FromJson into a
        // failure carrying the exception's Message, so a bad column value fails the Result rather
        // than throwing to the caller.
        return model
            .MapTry(
                configuration =>
                    new ConnectorForConfiguration(
                        ConnectorId.From(connector.ID),
                        ConnectorName.From(connector.Name),
                        ConnectorDescription.From(connector.Description),
                        Shared.Models.Schedule.FromJson(connector.Schedule),
                        connector.SolutionID != null ? Dorlavex.ETL.Solutions.SolutionId.From(connector.SolutionID.Value) : Maybe.None,
                        ConnectorVersionId.From(connectorLatestVersion.ID),
                        connectorLatestVersion.Comment != null ? ConnectorComment.From(connectorLatestVersion.Comment) : Maybe.None,
                        BundleName.From(connectorLatestVersion.Bundle),
                        ChannelName.From(connectorLatestVersion.Channel),
                        BranchName.From(connectorLatestVersion.Branch),
                        configuration),
                ex => ex.Message);
    }

    /// <summary>
    /// Same mapping as Create, but connector and latest-version fields come from one DTO, with the
    /// version ID read from LatestVersionID.
    /// </summary>
    public static Result<ConnectorForConfiguration> ToModel(this ConnectorWithLatestVersionDto dto)
    {
        var model = GetConfigurationModel(dto.Configuration);

        return model
            .MapTry(
                configuration =>
                    new ConnectorForConfiguration(
                        ConnectorId.From(dto.ID),
                        ConnectorName.From(dto.Name),
                        ConnectorDescription.From(dto.Description),
                        Shared.Models.Schedule.FromJson(dto.Schedule),
                        dto.SolutionID != null ? Dorlavex.ETL.Solutions.SolutionId.From(dto.SolutionID.Value) : Maybe.None,
                        ConnectorVersionId.From(dto.LatestVersionID),
                        dto.Comment != null ? ConnectorComment.From(dto.Comment) : Maybe.None,
                        BundleName.From(dto.Bundle),
                        ChannelName.From(dto.Channel),
                        BranchName.From(dto.Branch),
                        configuration),
                ex => ex.Message);
    }

    /// <summary>
    /// Builds a connector that has no stored record yet: both IDs are None, there is no schedule
    /// and no solution, which is the state UpdateID requires before it will accept the real ID.
    /// </summary>
    public static Result<ConnectorForConfiguration> ToModel(this ConnectorRequestDto dto)
    {
        var model = GetConfigurationModel(dto.Configuration);

        return model
            .MapTry(
                configuration =>
                    new ConnectorForConfiguration(
                        ConnectorId.None,
                        ConnectorName.From(dto.Name),
                        ConnectorDescription.From(dto.Description),
                        null,
                        Maybe.None,
                        ConnectorVersionId.None,
                        dto.Comment != null ? ConnectorComment.From(dto.Comment) : Maybe.None,
                        BundleName.From(dto.Bundle),
                        ChannelName.From(dto.Channel),
                        BranchName.From(dto.Branch),
                        configuration),
                ex => ex.Message);
    }

    // Note: we no longer allow input of an empty configuration for post
    public static Result<ConnectorForConfiguration> AsVersion(this ConnectorForConfiguration previousVersion, ConnectorRequestDto dto)
    {
        // Bind with Result.Try gives the same outcome as MapTry in the other builders: invalid
        // JSON stops early and a throwing factory yields a failure. The result keeps the previous
        // version's ID, schedule and solution but carries ConnectorVersionId.None.
        return GetConfigurationModel(dto.Configuration)
            .Bind(
                configuration =>
                    Result.Try(
                        () => previousVersion
                            .With(
                                ConnectorName.From(dto.Name),
                                ConnectorDescription.From(dto.Description),
                                dto.Comment != null ? ConnectorComment.From(dto.Comment) : Maybe.None,
                                BundleName.From(dto.Bundle),
                                ChannelName.From(dto.Channel),
                                BranchName.From(dto.Branch),
                                configuration)));
    }

    /// <summary>
    /// Malformed JSON makes JObject.Parse throw, which Result.Try turns into a failure; any object
    /// that parses succeeds, typed or untyped.
    /// </summary>
    public static Result<IConnectorConfiguration> GetConfigurationModel(string configuration)
    {
        return Result.Try<JObject>(() => JObject.Parse(configuration)) //convert string to jobect (appsettings.json is a JObject)
            .Map(
                jsonConfiguration =>
                {
                    // Any JSON object that ApiSyncConfiguration does not accept falls back to the
                    // untyped wrapper, so the shape of the configuration never causes a failure,
                    // only invalid JSON does.
                    if (!ApiSyncConfiguration.CanHandle(jsonConfiguration))
                    {
                        // The cast gives both branches of the lambda the same interface return
                        // type.
                        return (IConnectorConfiguration) new UntypedConfiguration(jsonConfiguration);
                    }

                    return new ApiSyncConfiguration(jsonConfiguration);
                });
    }
}
