/*
 * Creates Property objects for a build that must not clash with an existing scope of properties.
 * Each new property's ID comes from a deterministic generator given the scope's IDs. Its position
 * is taken from a counter that starts at the scope's size and rises with every property made by
 * this instance. Its Title and Name are set together from a title made unique against the scope.
 * GenerateFromChildDimension decides between a code property and a copy of the dimension's first
 * property, or both.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Helpers.DatabaseBuild.BuildTimeProjectProcessing;
using Dorlavex.Master.Models.Project;
using Shared.Extensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.BuildTimeProjectProcessing
{
	internal class PropertiesFactory
	{
		public PropertiesFactory(IEnumerable<Property> uniquenessScope = null)
		{
			// A null scope becomes empty, so positions then start at 0.
			UniquenessScope = uniquenessScope ?? new List<Property>();
			// Count enumerates the scope once, here; a scope of 3 yields positions 3, 4, 5 and so
			// on.
			UniquePositionSeed = UniquenessScope.Count();
		}

		private IEnumerable<Property> UniquenessScope { get; }
		private int UniquePositionSeed { get; set; }


		public Property GenerateFrom(Property property)
		{
			var copy = new Property();
			copy.CopyProperties(property);
			// The new ID depends on the source property's ID and the scope's IDs.
			copy.ID = new DeterministicIDGenerator().Generate(property.ID, UniquenessScope.Select(p => p.ID));
			copy.Position = GenerateUniquePosition();
			SetUniqueTargetName(copy, copy.Title);
			return copy;
		}

		public (Property, Property) GenerateFromChildDimension(Dimension childDimension)
		{
			Property codeProperty = null;
			Property firstProperty = null;

			// The first property is the one with the lowest Position, or null when the dimension
			// has no properties.
			var dimensionFirstProperty = childDimension.Properties.OrderBy(p => p.Position).FirstOrDefault();

			// create the code property for the child dimension
			if (childDimension.IncludeAsPropertyType == Dimension.IncludeAsProperty.Code ||
				childDimension.IncludeAsPropertyType == Dimension.IncludeAsProperty.CodeAndFirstProperty ||
				(dimensionFirstProperty == null && childDimension.IncludeAsPropertyType == Dimension.IncludeAsProperty.FirstProperty))
			{
				// A code property is made for Code and CodeAndFirstProperty, and for FirstProperty
				// when the dimension has no properties to copy. Int-typed codes get the format 0.
				codeProperty = new Property
				{
					ID = new DeterministicIDGenerator().Generate(childDimension.ID, UniquenessScope.Select(p => p.ID)),
					PropType = childDimension.Format,
					Position = GenerateUniquePosition(),
					Format = childDimension.Format == Database.Metadata.Property.DataType.Int ? "0" : null
				};

				if (childDimension.IncludeAsPropertyType == Dimension.IncludeAsProperty.Code)
				{
					SetUniqueTargetName(codeProperty, childDimension.Title);
				}
				else
				{
					// The suffix form, for example Region (Code), is kept only when a first
					// property is also created below.
					SetUniqueTargetName(codeProperty, childDimension.Title + " (Code)");
				}
			}

			// create the first property for the child dimension
			if (childDimension.IncludeAsPropertyType == Dimension.IncludeAsProperty.FirstProperty ||
				childDimension.IncludeAsPropertyType == Dimension.IncludeAsProperty.CodeAndFirstProperty)
			{
				if (dimensionFirstProperty != null)
				{
					firstProperty = GenerateFrom(dimensionFirstProperty);
					// The copy records which dimension and property it was derived from.
					firstProperty.BasedOnProperty = new Property.ReferenceProperty(childDimension, dimensionFirstProperty);

					if (childDimension.IncludeAsPropertyType == Dimension.IncludeAsProperty.FirstProperty)
					{
						SetUniqueTargetName(firstProperty, childDimension.Title);
					}
					else
					{
						// This gives, for example, Region (Name) when the first property is titled
						// Name.
						SetUniqueTargetName(firstProperty, childDimension.Title + " (" + dimensionFirstProperty.Title + ")");
					}
				}
			}

			// if there was no first property created, but there was a code, then we should try a final time to
			// update the code property's name to match the child dimension
			if (firstProperty == null && codeProperty != null)
			{
				// In the fallback cases the code property is renamed from Region (Code) to plain
				// Region.
				SetUniqueTargetName(codeProperty, childDimension.Title);
			}

			return (codeProperty, firstProperty);
		}

		private int GenerateUniquePosition()
		{
			// Post-increment returns the current seed and then advances it for the next call.
			return UniquePositionSeed++;
		}

		private void SetUniqueTargetName(Property property, string targetName)
		{
			// Both Title and Name receive the value derived from the scope's Title values and the
			// target name.
			var copyTitle = UniquenessScope.UniqueStringValue(nameof(Property.Title), targetName);
			property.Title = copyTitle;
			property.Name = copyTitle;
		}
	}
}
