/*
 * Declares the AutoMapper maps between each database entity type and its model, in both
 * directions, so handlers can read entities into models and write models back. Most pairs rely on
 * matching property names. The one exception is the currency pair, whose dictionary is held as
 * JSON text on the entity.
 */
using AutoMapper;
using Newtonsoft.Json;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Mapping
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<EFStatement, Statement>();
            CreateMap<Statement, EFStatement>();

            CreateMap<EFStatementDetail, StatementDetail>();
            CreateMap<StatementDetail, EFStatementDetail>();

            CreateMap<EFCustomSortOrder, CustomSortOrder>();
            CreateMap<CustomSortOrder, EFCustomSortOrder>();

            CreateMap<EFBudgetMapping, BudgetMapping>();
            CreateMap<BudgetMapping, EFBudgetMapping>();

            CreateMap<EFBudgetMappingStatisticalStream, BudgetMappingStatisticalStream>();
            CreateMap<BudgetMappingStatisticalStream, EFBudgetMappingStatisticalStream>();

            CreateMap<EFStatementLayout, StatementLayout>();
            CreateMap<StatementLayout, EFStatementLayout>();

            CreateMap<EFFinancialYearBand, FinancialYearBand>();
            CreateMap<FinancialYearBand, EFFinancialYearBand>();

            // The entity keeps DimensionEntityCurrencies as JSON text; reading parses it without a
            // target type and lets AutoMapper fill the model's dictionary from the result.
            CreateMap<EFFinancialCurrency, FinancialCurrency>()
                .ForMember(dest => dest.DimensionEntityCurrencies, opt => opt.MapFrom(src => JsonConvert.DeserializeObject(src.DimensionEntityCurrencies)));
            // Writing serializes the model's dictionary back to JSON text, so a value such as
            // {"A":"B"} round-trips through the pair of maps above and this one.
            CreateMap<FinancialCurrency, EFFinancialCurrency>()
                .ForMember(dest => dest.DimensionEntityCurrencies, opt => opt.MapFrom(src => JsonConvert.SerializeObject(src.DimensionEntityCurrencies)));

            CreateMap<EFRetainedEarning, RetainedEarnings>();
            CreateMap<RetainedEarnings, EFRetainedEarning>();

            CreateMap<EFRetainedEarningMapping, RetainedEarningsMapping>();
            CreateMap<RetainedEarningsMapping, EFRetainedEarningMapping>();

            CreateMap<EFExchangeRate, ExchangeRate>();
            CreateMap<ExchangeRate, EFExchangeRate>();
        }
    }
}
