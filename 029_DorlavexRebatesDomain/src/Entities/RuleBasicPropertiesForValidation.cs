/*
 * Carries only a rule's name, id, type and project for validation, without the full rule.
 */
using System;

namespace Dorlavex.Rebates.Domain.Entities
{
    public class RuleBasicPropertiesForValidation
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public RebateType Type { get; set; }
        public int ProjectId { get; set; }
    }
}
