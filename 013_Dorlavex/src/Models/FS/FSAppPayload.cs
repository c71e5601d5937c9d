/*
 * An immutable record that bundles a query with its view metadata, user database metadata, action
 * overrides and database status properties.
 */
using Dorlavex.Models.Master;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.FS;

public record FSAppPayload(
    QueryXml Query,
    QueryViewMetadata QueryViewMetadata,
    UserDatabaseMetadata UserDatabaseMetadata,
    QueryViewModel.ActionOverrides ActionOverrides,
    bool DatabaseIsDesigned,
    QueryViewModel.DatabaseStatusProperties DatabaseStatusProps
);
