/*
 * Generates and checks licence keys as SHA-1 hex digests of a token built from the upper-cased
 * customer name, seat counts and enabled modules. Validation first compares against the current
 * token format, then against three legacy formats, but only for licences those formats could
 * express. The four Validate methods check a requested seat count given as text against the count
 * already in use and return an error code, or null when the count is acceptable.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Dorlavex.Master.Licencing;

public class LicenceHelper : ILicenceHelper
{
    public string GenerateLicenceKey(
        string name,
        int fullCount,
        int? viewerCount = null,
        int? crmCount = null,
        int? rebatesCount = null,
        bool financialStatements = false,
        bool budgetingAndForecasting = false)
    {
        // Example: name "abc" and fullCount 5 with nothing else give
        // dorlavex~ABC~FULL~5~VIEWER~0~CRM~0~REBATES~0; a null count is written as 0, so null and
        // 0 produce the same key.
        var retrieveTokenWithFormatting =
            $"dorlavex~{name.ToUpperInvariant()}~FULL~{fullCount}~VIEWER~{viewerCount ?? 0}~CRM~{crmCount ?? 0}~REBATES~{rebatesCount ?? 0}";
        // Any change to this text, separators included, changes every key generated from it.
        var retrieveTokenWithModules = retrieveTokenWithFormatting +
                                       (financialStatements ? "~FINANCIAL_STATEMENTS~TRUE~" : "") +
                                       (budgetingAndForecasting ? "~BUDGETING_AND_FORECASTING~TRUE~" : "");

        return GenerateKeyWithToken(retrieveTokenWithModules);
    }

    public bool IsLicenceKeyValid(
        string key,
        string name,
        int fullCount,
        int? viewerCount = null,
        int? crmCount = null,
        int? rebatesCount = null,
        bool financialStatements = false,
        bool budgetingAndForecasting = false)
    {
        // Hyphens are stripped so a grouped key compares equal to the 40-character upper-case hex
        // digest.
        key = key.Replace("-", "");
        if (key == GenerateLicenceKey(name, fullCount, viewerCount, crmCount, rebatesCount, financialStatements,
                budgetingAndForecasting)) return true;
        // The legacy formats carry no CRM, rebates or module data, so a licence that uses any of
        // those can match only the current format.
        if (((crmCount ?? 0) != 0 || (rebatesCount ?? 0) != 0) || financialStatements || budgetingAndForecasting)
            return false;
        if (key == GenerateLicenceKey_Legacy_FullAndViewerCountsOnly(name, fullCount, viewerCount)) return true;

        // The two oldest formats also lack a viewer count, so they are tried only when that count
        // is zero or null.
        if ((viewerCount ?? 0) != 0) return false;
        if (key == GenerateLicenceKey_Legacy_NoModule(name, fullCount)) return true;
        if (key == GenerateLicenceKey_Legacy_Professional(name, fullCount)) return true;
        return false;
    }

    public string? ValidateCRMLicenceCountString(string? targetCrmCountString, int usedCrmCount)
    {
        // A null or blank string fails TryParse but skips the numeric error and leaves 0; example:
        // blank with 3 seats in use returns INSUFFICIENT_LICENCE_COUNT:3, and blank with none in
        // use returns null.
        if (!int.TryParse(targetCrmCountString, out var newCrm) && !string.IsNullOrWhiteSpace(targetCrmCountString))
            return "MUST_BE_NUMERIC";

        if (newCrm < 0) return "MUST_NOT_BE_NEGATIVE";

        if (newCrm < usedCrmCount) return $"INSUFFICIENT_LICENCE_COUNT:{usedCrmCount}";
        return null;
    }

    public string? ValidateFullLicenceCountString(string? targetFullCountString, int usedFullCount)
    {
        // Unlike the other counts, the full count cannot be left blank.
        if (string.IsNullOrWhiteSpace(targetFullCountString)) return "REQUIRED_IF_SETTING_LICENCE";

        if (!int.TryParse(targetFullCountString, out var newFull)) return "MUST_BE_NUMERIC";

        if (newFull < 0) return "MUST_NOT_BE_NEGATIVE";

        if (newFull < usedFullCount) return $"INSUFFICIENT_LICENCE_COUNT:{usedFullCount}";
        return null;
    }

    public string? ValidateRebatesLicenceCountString(string? targetRebatesCountString, int usedRebatesCount)
    {
        if (!int.TryParse(targetRebatesCountString, out var newRebates) &&
            !string.IsNullOrWhiteSpace(targetRebatesCountString)) return "MUST_BE_NUMERIC";

        if (newRebates < 0) return "MUST_NOT_BE_NEGATIVE";

        if (newRebates < usedRebatesCount) return $"INSUFFICIENT_LICENCE_COUNT:{usedRebatesCount}";
        return null;
    }

    public string? ValidateViewerLicenceCountString(string? licenceViewerCountString, int usedViewerCount)
    {
        if (!int.TryParse(licenceViewerCountString, out var newViewer) &&
            !string.IsNullOrWhiteSpace(licenceViewerCountString)) return "MUST_BE_NUMERIC";

        if (newViewer < 0) return "MUST_NOT_BE_NEGATIVE";

        if (newViewer < usedViewerCount) return $"INSUFFICIENT_LICENCE_COUNT:{usedViewerCount}";
        return null;
    }

    private string GenerateKeyWithToken(string token)
    {
        using var sha1 = SHA1.Create();
        var tokenAsBytes = Encoding.UTF8.GetBytes(token);
        // BitConverter gives upper-case hex pairs joined by hyphens, which are removed here.
        return BitConverter.ToString(sha1.ComputeHash(tokenAsBytes)).Replace("-", "");
    }

    private string GenerateLicenceKey_Legacy_FullAndViewerCountsOnly(string name, int fullCount, int? viewerCount = null)
    {
        var retrieveToken = $"dorlavex~{name.ToUpperInvariant()}~FULL~{fullCount}~VIEWER~{viewerCount ?? 0}";
        return GenerateKeyWithToken(retrieveToken);
    }

    private string GenerateLicenceKey_Legacy_NoModule(string name, int fullCount)
    {
        var retrieveToken = $"dorlavex~salt~{name.ToUpperInvariant()}~{fullCount}~NAMED";
        return GenerateKeyWithToken(retrieveToken);
    }

    private string GenerateLicenceKey_Legacy_Professional(string name, int fullCount)
    {
        var retrieveToken = $"dorlavex~salt~{name.ToUpperInvariant()}~{fullCount}~NAMED~PROFESSIONAL";
        return GenerateKeyWithToken(retrieveToken);
    }
}
