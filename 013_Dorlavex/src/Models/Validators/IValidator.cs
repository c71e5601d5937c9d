/*
 * A nullable validity check, two validate calls and a serializable ValidationReport.
 */
namespace Dorlavex.Models.Validators
{
    public interface IValidator
    {
        bool? IsValid();
        void Validate();
        void TryValidate();
        ValidationReport GetSerializableValidationReport();
    }
}
