/*
 * Tests a transform column expression from a request DTO, returning the test response or a failed
 * Result.
 */
using Dorlavex.Master.Models.Project;
using CSharpFunctionalExtensions;
using Dorlavex.SharedModels.CustomActions;

namespace Dorlavex.Master.Databases.Design
{
    public interface IDesignService
    {
        Result<TransformColumnTestResponseDto> TestTransformExpression(TransformColumnTestRequestDto request);
    }
}
