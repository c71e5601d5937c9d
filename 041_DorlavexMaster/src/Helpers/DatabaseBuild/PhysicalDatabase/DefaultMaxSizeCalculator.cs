/*
 * Picks a default maximum size for a database's data file: the smaller of 120% of its current size
 * or that size plus 100 GB, but never below 100 GB.
 */
using System.Linq;
using CSharpFunctionalExtensions;
using Shared.Units;

namespace Dorlavex.Master.Helpers.DatabaseBuild.PhysicalDatabase
{
    public class DefaultMaxSizeCalculator
    {
        private readonly IHostEnvironment _hostEnvironment;
        public DefaultMaxSizeCalculator(IHostEnvironment hostEnvironment)
        {
            _hostEnvironment  = hostEnvironment;
        }

        public InformationSize CalculateMaxSize(string databaseName)
        {
            // A missing file size counts as 0 GB, which gives 100 GB. For 50 GB, min(60, 150) = 60
            // is raised to 100. For 1000 GB, min(1200, 1100) = 1100.
            var databaseSize = _hostEnvironment.GetDataFileSize(databaseName).GetValueOrDefault(InformationSizeExtensions.Gigabytes(0));

            var portionOfExistingDataSize = databaseSize * 1.2m;
            var sizeToAllowForGrowth = databaseSize + InformationSizeExtensions.Gigabytes(100);
            var calculatedSize = new[] {portionOfExistingDataSize, sizeToAllowForGrowth}.Min();
            return new[] {InformationSizeExtensions.Gigabytes(100), calculatedSize}.Max();
        }
    }
}
