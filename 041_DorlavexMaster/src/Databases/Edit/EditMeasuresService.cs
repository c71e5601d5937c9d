/*
 * Validates and applies edits to a project design's measures: changing a calculation, setting
 * positions from a new ordering, and renaming. Each public method wraps the project in a fresh
 * design facade, finds measures by global id and changes the found wrappers in place, returning
 * failed Results for refused edits. Renaming a non-calculated measure also builds
 * calculation-update commands for calculated measures, but does not apply them, so that their
 * formulas use the new name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Databases.Design;
using Dorlavex.Master.Databases.Edit.Commands;
using Dorlavex.Master.Models.Project;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Databases.Edit;

public class EditMeasuresService : IEditMeasuresService
{
    public EditMeasuresService(ISyncSqlConnectionCache connectionCache)
    {
        ConnectionCache = connectionCache;
    }

    private ISyncSqlConnectionCache ConnectionCache { get; }

    /// <summary>
    /// Fails when no measure has the id or when the new calculation's value equals the current one,
    /// so a no-op edit is reported instead of being accepted.
    /// </summary>
    public Result UpdateCalculation(Project design, Guid globalId,
        MeasureCalculation calculation)
    {
        var optionalMeasure = GetDesignFacade(design).Measures.GetByGlobalId(globalId);

        if (optionalMeasure.HasNoValue)
            return Result.Failure<IEnumerable<IEditCommand>>(
                $"Measure with global id '{globalId}' could not be found");

        var measure = optionalMeasure.Value;

        if (measure.Calculation.Value == calculation.Value)
            return Result.Failure<IEnumerable<IEditCommand>>(
                $"Cannot update calculation to '{calculation}'. The calculation has not changed.");

        measure.Calculation = calculation;
        return Result.Success();
    }

    /// <summary>
    /// Sets each measure's Position to the index of its global id in the ordering, so the ordering
    /// [B, A] gives B position 0 and A position 1.
    /// </summary>
    public Result Reorder(Project design, IEnumerable<Guid> ordering)
    {
        var measures = GetDesignFacade(design).Measures;
        var orderingList = ordering.ToList();

        // The ordering must hold exactly as many ids as there are measures, which also lets
        // OrderHasChanged index the ordering for every measure.
        if (orderingList.Count != measures.Count())
            return Result.Failure(
                $"Ordering has {orderingList.Count} global ids. Expected {measures.Count()}.");

        if (!OrderHasChanged(measures.ToList(), orderingList))
            return Result.Failure("Ordering has not changed.");

        for (var n = 0; n < orderingList.Count; n++)
        {
            var measureGlobalId = orderingList[n];
            var optionalMeasure = measures.GetByGlobalId(measureGlobalId);

            if (optionalMeasure.HasNoValue)
                return Result.Failure(
                    $"Measure with global id '{measureGlobalId}' could not be found");

            optionalMeasure.Value.Position = n;
        }

        return Result.Success();
    }

    /// <summary>
    /// Compares the measures in their current enumeration order with the requested ids, index by
    /// index; any mismatch means the order changed. The ordering must have at least as many entries
    /// as there are measures.
    /// </summary>
    private static bool OrderHasChanged(List<MeasureWrapper> measures, IList<Guid> ordering)
    {
        for (var n = 0; n < measures.Count; n++)
            if (measures[n].GlobalId != ordering[n])
                return true;

        return false;
    }

    /// <summary>
    /// Checks run in order: the measure must exist, the name must differ, and no measure may
    /// already hold the name. The returned commands are empty when the renamed measure is itself
    /// calculated.
    /// </summary>
    public Result<IEnumerable<IEditCommand>> Rename(Project design, Guid globalId, MeasureName name)
    {
        var designFacade = GetDesignFacade(design);
        var optionalMeasure = designFacade.Measures.GetByGlobalId(globalId);

        if (optionalMeasure.HasNoValue)
            return Result.Failure<IEnumerable<IEditCommand>>(
                $"Measure with global id '{globalId}' could not be found");

        var measure = optionalMeasure.Value;

        if (measure.Name == name.Value)
            return Result.Failure<IEnumerable<IEditCommand>>(
                $"Cannot rename measure to '{name}'. The name has not changed.");

        if (designFacade.Measures.Any(m => m.Name == name))
            return Result.Failure<IEnumerable<IEditCommand>>(
                $"Cannot rename measure to '{name}'. The name is not unique.");

        var calculatedMeasuresWithOldTitle = Enumerable.Empty<IEditCommand>();

        // This is passed the old name, so it must run before the assignment below.
        if (!measure.IsCalculated)
            calculatedMeasuresWithOldTitle = RenameCalculatedMeasures(measure.Name, name, designFacade.Measures);

        measure.Name = name;
        
        return Result.Success(calculatedMeasuresWithOldTitle);
    }
    
    /// <summary>
    /// Builds one UpdateMeasureCalculationCommand for each calculated measure whose text changes
    /// when the old name is replaced, except where the old name appears inside a longer
    /// non-calculated measure name; no calculation is changed here.
    /// </summary>
    private static IEnumerable<IEditCommand> RenameCalculatedMeasures(
        MeasureName oldMeasureName,
        MeasureName newMeasureName,
        MeasureCollection measures)
    {
        var commands = new List<IEditCommand>();
        var calculatedMeasures = new List<MeasureWrapper>();
        var nonCalculatedMeasures = new List<MeasureWrapper>();

        foreach (var measure in measures)
        {
            if (measure.IsCalculated)
                calculatedMeasures.Add(measure);
            else
                nonCalculatedMeasures.Add(measure);
        }

        var oldMeasureNameString = (string)oldMeasureName;

        // Longer names that contain the old name are protected so that their inner occurrence is
        // not replaced; enclosing names come first in this list.
        var measureNamesContainingOldTitleSorted =
            OtherMeasuresWhichContainOldTitleAsSubstringSorted(oldMeasureNameString, nonCalculatedMeasures);

        foreach (var measure in calculatedMeasures.Where(measure =>
                     measure.Calculation.ToString().Contains(oldMeasureNameString)))
        {
            var calculation = measure.Calculation.ToString();

            // Example: old name Sales, non-calculated measure NetSales, calculation "NetSales -
            // Sales" splits into "", protected "NetSales" and " - Sales", so only the last Sales
            // is replaced.
            var newCalculation = SplitSectionsOnOtherTitles(calculation, measureNamesContainingOldTitleSorted)
                .Select(section => section.ShouldPerformReplacement
                    ? section.Section.Split(oldMeasureNameString).Join(newMeasureName.ToString())
                    : section.Section)
                .Join();
            
            if (newCalculation != calculation)
                commands.Add(new UpdateMeasureCalculationCommand(measure.GlobalId, (MeasureCalculation)newCalculation));
        }

        return commands;
    }
    
    /// <summary>
    /// The old name itself is left out because IsStrictSubstring requires the two strings to
    /// differ.
    /// </summary>
    private static List<string> OtherMeasuresWhichContainOldTitleAsSubstringSorted(string oldTitle,
        List<MeasureWrapper> nonCalculatedMeasures)
    {
        return SortBySuperstring(nonCalculatedMeasures
            .Where(measure => IsStrictSubstring(oldTitle, measure.Name.ToString()))
            .Select(measure => measure.Name.ToString()));
    }

    /// <summary>
    /// Sorts a collection of strings by strict superstring. All strictly larger strings will appear before smaller
    /// strings.
    /// </summary>
    /// <example>
    /// (["abc", "ncheck", "abcd", "cheese", "busythecheck", "check", "thecheck"])
    /// ->
    /// (["busythecheck", "cheese", "abcd", "ncheck", "thecheck", "abc", "check"])
    /// </example>
    private static List<string> SortBySuperstring(IEnumerable<string> unsortedStrings)
    {
        var orderedStrings = Enumerable.Empty<string>();
        var unorderedStrings = unsortedStrings.ToList();

        // Each pass removes at least one string, because a longest remaining string cannot be a
        // strict substring of another, so the loop ends.
        while (unorderedStrings.Any())
            orderedStrings = orderedStrings.Concat(SpliceStringsWithoutSubstrings(unorderedStrings));

        return orderedStrings.ToList();
    }

    private static IEnumerable<string> SpliceStringsWithoutSubstrings(List<string> unsortedStrings)
    {
        // Containment is tested against this snapshot, so strings removed earlier in the pass
        // still count as enclosing strings.
        var unsortedStringsArray = unsortedStrings.ToArray();
        var stringsWithoutSubstrings = new List<string>();

        // We need to iterate backwards as we are removing items from the unsortedStrings list.
        for (var n = unsortedStringsArray.Length - 1; n >= 0; n--)
        {
            var isSubstring = false;

            for (var j = 0; j < unsortedStringsArray.Length; j++)
                if (IsStrictSubstring(unsortedStringsArray[n], unsortedStringsArray[j]))
                {
                    isSubstring = true;
                    break;
                }

            if (!isSubstring)
            {
                // All removals so far were at higher indices, so index n still points to the same
                // string in the list and in the snapshot.
                stringsWithoutSubstrings.Add(unsortedStrings[n]);
                unsortedStrings.RemoveAt(n);
            }
        }

        return stringsWithoutSubstrings;
    }

    /// <summary>
    /// The argument order is substring first, container second.
    /// </summary>
    private static bool IsStrictSubstring(string s1, string s2)
    {
        return s1 != s2 && s2.Contains(s1);
    }

    private static IEnumerable<SectionToReplace> SplitSectionsOnOtherTitles(string calculation,
        List<string> otherTitlesContainingTitleSorted)
    {
        // This algorithm starts with the calculation as the only section. When a measure title is found that contains
        // the old title as a substring, the section will be split into two new sections. The third substring will be
        // the found measure title and that measure title will not be given to the rename code - the non-matching, other
        // title, will be transformed into an IEnumerable<SectionToReplace> with the found title removed from the string
        // and the two new 'fragments' being placed, in the correct order, as two new sections. We repeat this until the
        // IEnumerable<string> otherTitlesContainingTitleSorted is traversed.

        var sections = new List<SectionToReplace>
        {
            new()
            {
                Section = calculation,
                ShouldPerformReplacement = true
            }
        };

        foreach (var measureTitle in otherTitlesContainingTitleSorted)
        {
            var newSections = new List<SectionToReplace>();

            // A section already protected by an earlier, longer title is never split again, which
            // is why the titles must arrive superstrings first.
            foreach (var section in sections)
                if (section.ShouldPerformReplacement)
                    newSections.AddRange(PerformReplacement(section, measureTitle));
                else
                    newSections.Add(section);

            sections = newSections;
        }

        return sections;
    }

    /// <summary>
    /// Puts a protected copy of the title between each pair of pieces, so "a+X+b" split on X gives
    /// "a+", protected "X", "+b"; a section without the title comes back as one replaceable
    /// section.
    /// </summary>
    private static IEnumerable<SectionToReplace>
        PerformReplacement(SectionToReplace sectionToReplace, string replacement)
    {
        var brokenSections = sectionToReplace.Section.Split(replacement).ToArray();
        var updatedSections = new List<SectionToReplace>();

        for (var n = 0; n < brokenSections.Length; n++)
        {
            updatedSections.Add(new SectionToReplace
            {
                ShouldPerformReplacement = true,
                Section = brokenSections[n]
            });
            
            if (n < brokenSections.Length - 1)
                updatedSections.Add(new SectionToReplace
                {
                    ShouldPerformReplacement = false,
                    Section = replacement
                });
        }

        return updatedSections;
    }
    
    private class SectionToReplace
    {
        public bool ShouldPerformReplacement { get; init; }
        public string Section { get; init; }
    }
    
    /// <summary>
    /// A new facade is built on every call; the connection cache is the only state the service
    /// keeps.
    /// </summary>
    private IDesignFacade GetDesignFacade(Project design)
    {
        return new DesignFacade(design, ConnectionCache);
    }
}
