/*
 * Implementation of IIsCloudy whose Is property is constant false.
 */
using Shared.App;

namespace Dorlavex.Models.Master {
    public class IsCloudy : IIsCloudy {
        public bool Is => false;
    }
}
