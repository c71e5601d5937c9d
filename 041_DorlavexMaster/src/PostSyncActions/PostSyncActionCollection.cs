/*
 * Holds post-sync actions and supplies the lookup and duplicate rules that its
 * NamedModelCollection base uses when adding and updating items. Actions are found by name through
 * PostSyncActionNameComparer or by ID, each by a linear scan of the items. An action can be added
 * only when its name is unused, its ID is None or unused, and its staging item template does not
 * target the same item and source as another action's template. Updates copy the editable fields
 * onto the stored instance.
 */
using System.Linq;
using Dorlavex.ETL;
using Dorlavex.ETL.PostSyncActions;

namespace Dorlavex.Master.PostSyncActions
{
    public sealed class PostSyncActionCollection : NamedModelCollection<PostSyncAction>
    {
        private PostSyncActionNameComparer _nameComparer = new PostSyncActionNameComparer();

        public PostSyncActionCollection() : base()
        { }

        /// <summary>
        /// Returns null when no action has a matching name, as FirstOrDefault does for a reference
        /// type; name matching follows the comparer, not reference or default string equality.
        /// </summary>
        public PostSyncAction this[PostSyncActionName key] { get { return _items.FirstOrDefault(p => _nameComparer.Equals(p.Name, key)); } }
        public PostSyncAction this[PostSyncActionId id] { get { return _items.FirstOrDefault(p => p.ID == id); } }

        protected override int IndexById(PostSyncAction item) => IndexOfId(item.ID);
        public int IndexOfId(PostSyncActionId id) => IndexOf(_items.FirstOrDefault(p => p.ID == id));

        protected override int IndexByName(PostSyncAction item) => IndexOf(this[item.Name]);
        /// <summary>
        /// An ID equal to PostSyncActionId.None marks an action that has not been saved yet.
        /// </summary>
        protected override bool ItemIsNew(PostSyncAction item) => item.ID == PostSyncActionId.None;
        /// <summary>
        /// Unsaved actions skip the ID check because they all carry None and would otherwise clash
        /// with each other; an action without a template skips the template check entirely.
        /// </summary>
        protected override bool ItemCanBeAddedToCollection(PostSyncAction item)
            => !ContainsKey(item.Name)
               && (item.ID == PostSyncActionId.None || !ContainsId(item.ID))
               && (item.StagingItemTemplate.HasNoValue || TemplateCanBeAdded(item.ID, item.StagingItemTemplate.Value));

        protected override string GetAddExceptionMessage(PostSyncAction item)
            => $"Cannot add a post-sync action with a duplicate ID or name ({item.ID}: '{item.Name}'), or using a target source/item combination that already exists.";

        protected override string GetUpdateExceptionMessage(PostSyncAction item)
            => $"Cannot update a post-sync action in a way that would result in a duplicate ID or name ({item.ID}: '{item.Name}').";

        /// <summary>
        /// Only name, enabled flag, SQL and template are copied; the stored item's ID, ModifiedOn,
        /// execution job and histories stay as they were.
        /// </summary>
        protected override void UpdateValues(int index, PostSyncAction item)
        {
            _items[index].Name = item.Name;
            _items[index].IsEnabled = item.IsEnabled;
            _items[index].Sql = item.Sql;
            _items[index].StagingItemTemplate = item.StagingItemTemplate;
        }

        #region public bool Conatins...
        /// <summary>
        /// Both checks scan every item; ContainsKey uses the same name comparer as the name
        /// indexer, so the add rule and the lookup agree on what counts as the same name.
        /// </summary>
        public bool ContainsId(PostSyncActionId id) => _items.Any(p => p.ID == id);
        public bool ContainsKey(PostSyncActionName key) => _items.Any(p => _nameComparer.Equals(p.Name, key));
        #endregion

        /// <summary>
        /// A saved action's own ID is excluded so it can keep its current template on update; an
        /// unsaved action (ID None) is checked against every action. Actions without a template
        /// never conflict.
        /// </summary>
        public bool TemplateCanBeAdded(PostSyncActionId postSyncActionId, StagingItemTemplates.StagingItemTemplate template)
            => _items.Where(item => postSyncActionId == PostSyncActionId.None || item.ID != postSyncActionId)
                .Select(a => a.StagingItemTemplate).Where(t => t.HasValue)
                .All(t => !PostSyncActionMap.TargetsSameItemAndSource(t.Value, template));
    }
}
