/*
 * Lets a view browse the mobile entities in one queue, optionally narrowed by EntityFilter and by
 * a chosen entity type. While the controller is active, activation and every app data refresh
 * request all matching entities by broadcast. From them it builds a sorted list of type names with
 * counts, plus an entry for all types, and then loads the entity list for the current EntityType.
 * Choosing a type in the view strips its count, finds the Type and reloads the entities. Opening
 * the editor broadcasts a show message that carries the selected entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Resources;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.View;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class EntityQueueBrowserController : Controller<IEntityQueueBrowserView>
    {
        /// <summary>
        /// This key maps to a null Type. Choosing it sets EntityType to null, the same value
        /// RefreshEntityTypes sends to ask for entities of every type.
        /// </summary>
        private readonly string allEntityTypeSelector = "<" + strings.All + ">";
        private readonly List<IMobileEntity> entities = new List<IMobileEntity>();
        private Dictionary<string, Type> entityTypes;
        private string[] entityTypeNames;

        public Type EntityType { get; set; }

        public EntityQueue? QueueType { get; set; }

        public Func<IMobileEntity, bool> EntityFilter { get; set; }

        public EntityQueueBrowserController(SYNOLIO.Broadcast.IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        public override void AttachView(IEntityQueueBrowserView viewType)
        {
            viewType.OpenEntityEditor += this.OnOpenEntityEditor;
            viewType.EntityTypeChanged += this.OnEntityTypeChanged;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            this.RefreshEntityTypes();
            this.RefreshEntities();

            // Subscribing here and unsubscribing in OnDeactivated keeps refreshes from reaching an
            // inactive controller and stops the handler stacking up across repeated activations.
            ApplicationManager.Instance.AppDataRefreshed += this.OnAppDataRefreshed;
        }

        protected override void OnDeactivated(object sender, EventArgs e)
        {
            ApplicationManager.Instance.AppDataRefreshed -= this.OnAppDataRefreshed;

            base.OnDeactivated(sender, e);
        }

        private void OnAppDataRefreshed(object sender, EventArgs e)
        {
            this.RefreshEntityTypes();
            this.RefreshEntities();
        }

        private void OnOpenEntityEditor()
        {
            var entity = this.View.GetSelectedEntity();

            if (entity != null)
            {
                var parameters = new Dictionary<string, object> { { "Entity", entity } };

                this.Broadcast(new ShowControllerMessage<EntityEditorController>(this, parameters));
            }
        }

        private void OnEntityTypeChanged()
        {
            var selectedEntityType = this.View.GetSelectedEntityType();

            // Remove the count that appears on the end of the entity type name.
            selectedEntityType = Regex.Replace(selectedEntityType, @"\s+\(\d+\)", string.Empty);

            // The stripped name must match a key built in RefreshEntityTypes; for example "Order
            // (3)" becomes "Order".
            this.EntityType = this.entityTypes[selectedEntityType];
            this.RefreshEntities();
        }

        private void RefreshEntities()
        {
            // Clearing before the request means the callback's results replace the old list
            // instead of adding to it.
            this.entities.Clear();

            this.Broadcast(new GetAllEntitiesMessage(this.EntityType, this.QueueType, false, entities =>
            {
                IEnumerable<IMobileEntity> finalEntities = entities;

                if (this.EntityFilter != null)
                {
                    finalEntities = entities.Where(this.EntityFilter);
                }

                this.entities.AddRange(finalEntities);

                this.View.SetEntities(this.entities, this.QueueType);
            }));
        }

        private void RefreshEntityTypes()
        {
            this.Broadcast(new GetAllEntitiesMessage(null, this.QueueType, false, entities =>
            {
                IEnumerable<IMobileEntity> finalEntities = entities;

                if (this.EntityFilter != null)
                {
                    finalEntities = entities.Where(this.EntityFilter);
                }

                // Keys are simple type names, so two types with the same Name in different
                // namespaces would make ToDictionary throw.
                this.entityTypes = finalEntities.Select(e => e.GetType()).Distinct().ToDictionary(h => h.Name);
                this.entityTypes.Add(this.allEntityTypeSelector, null);

                this.entityTypeNames = this.entityTypes.Keys.OrderBy(typeName => typeName).ToArray();

                // Each name gains its count in place, so the view shows the suffix that
                // OnEntityTypeChanged later strips.
                for (int i = 0, l = this.entityTypeNames.Length; i < l; i++)
                {
                    var typeName = this.entityTypeNames[i];

                    var type = this.entityTypes[typeName];

                    // The null entry counts every filtered entity: two Order and one Task give
                    // "Order (2)", "Task (1)" and "(3)" for all. Because finalEntities may be a
                    // lazy Where, each Count runs the filter again.
                    if (type == null)
                    {
                        this.entityTypeNames[i] = this.entityTypeNames[i] + " (" + finalEntities.Count() + ")";
                        continue;
                    }

                    this.entityTypeNames[i] = this.entityTypeNames[i] + " (" + finalEntities.Count(e => e.GetType() == type) + ")";
                }

                this.View.SetEntityTypes(this.entityTypeNames);
            }));
        }
    }
}
