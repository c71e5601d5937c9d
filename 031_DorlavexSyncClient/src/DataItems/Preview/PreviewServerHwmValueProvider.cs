/*
 * Fetches the server's Hwm value for a preview from the resolved item name, the optional Hwm
 * column and the filters, and makes no request when there is no column.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.CrossRuntime.WebApi;

#pragma warning disable 1591

namespace Dorlavex.Sync.Client.DataItems.Preview
{
    public class PreviewServerHwmValueProvider
    {
        public PreviewServerHwmValueProvider(
            IHwmValueProvider hwmValueProvider,
            IParametersProvider parametersProvider,
            Maybe<PreviewHwmColumn> hwmColumn,
            List<HwmFilterDto> hwmFilters)
        {
            HwmValueProvider = hwmValueProvider;
            ParametersProvider = parametersProvider;
            HwmColumn = hwmColumn;
            HwmFilters = hwmFilters;
        }
        
        private IHwmValueProvider HwmValueProvider { get; }
        private IParametersProvider ParametersProvider { get; }
        private Maybe<PreviewHwmColumn> HwmColumn { get; }
        private List<HwmFilterDto> HwmFilters { get; }


        /// <summary>
        /// Blocks on the async provider call. When HwmColumn is None, the name delegate is never
        /// invoked and the result is null, the default for string. Otherwise the delegate resolves
        /// the item name from ParametersProvider, and the column's ToString supplies the column
        /// name.
        /// </summary>
        public string RetrieveValue(Func<IParametersProvider, string> transformedItemNameProvider)
        {
            return HwmColumn
                .Map(previewHwmColumn => HwmValueProvider
                    .GetHwmValueForPreview(transformedItemNameProvider(ParametersProvider),
                        previewHwmColumn.ToString(), HwmFilters, ParametersProvider).GetAwaiter().GetResult())
                .GetValueOrDefault();
        }
    }
}
