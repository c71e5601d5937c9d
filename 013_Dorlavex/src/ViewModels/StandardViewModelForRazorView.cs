/*
 * Extends the standard view model with a view-specific model object and the partial view names for
 * the page body and its dialogs. The longer constructor chains to the shorter one, which validates
 * the body partial name before storing anything.
 */
using System;

namespace Dorlavex.ViewModels
{
    /// <summary>
    /// Additional properties available to controllers/models that render Razor views.
    /// </summary>
    public class StandardViewModelForRazorView : StandardViewModel
    {
        public StandardViewModelForRazorView(object viewSpecificModel, string viewSpecificPartialViewName, AppContext appContext, bool withDefaultBundles, bool isUserSignedIn = true)
            : base(appContext, withDefaultBundles, isUserSignedIn)
        {
            // Whitespace-only names are also rejected, even though the exception type is
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(viewSpecificPartialViewName))
            {
                throw new ArgumentNullException(nameof(viewSpecificPartialViewName));
            }

            ViewSpecificModel = viewSpecificModel;
            ViewSpecificPartialViewName = viewSpecificPartialViewName;
        }

        public StandardViewModelForRazorView(object viewSpecificModel, string viewSpecificPartialViewName, string viewSpecificDialogsPartialName, AppContext appContext, bool withDefaultBundles, bool isUserSignedIn = true)
            : this(viewSpecificModel, viewSpecificPartialViewName, appContext, withDefaultBundles, isUserSignedIn)
        {
            // The dialogs partial name is not validated and may be null.
            ViewSpecificDialogsPartialName = viewSpecificDialogsPartialName;
        }

        public object ViewSpecificModel { get; private set; }
        public string ViewSpecificPartialViewName { get; private set; }
        public string ViewSpecificDialogsPartialName { get; private set; }
    }
}
