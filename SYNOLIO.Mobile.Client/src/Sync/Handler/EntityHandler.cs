/*
 * Base for synchronisation handlers of one entity type T, combining broadcasting with the
 * IEntityHandler<T> contract. The constructor stores the local data manager and the download flag,
 * calls the derived class's LoadPersistentData, and then marks the handler as online.
 * HandleUnauthorizedException sends a service fault one of two ways: to the application's
 * unauthorised handling, or out as a broadcast notification naming the handler type, the entity
 * type and the fault message.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.Threading;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.Entity;

namespace SYNOLIO.Mobile.Client.Sync.Handler
{
    public abstract class EntityHandler<T> : Broadcaster, IEntityHandler<T>
        where T : MobileEntity, new()
    {
        protected abstract void LoadPersistentData();

        protected ILocalDataManager DataManager { get; private set; }
        public ManualResetEvent ManualResetEvent { get; set; }
        public bool IsWorkingOffline { get; set; }
        public bool IsDownloadRequired { get; set; }

        protected EntityHandler(IBroadcastController broadcastController, ILocalDataManager localDataManager, bool isDownloadRequired = true) : base(broadcastController)
        {
            this.DataManager = localDataManager;
            this.IsDownloadRequired = isDownloadRequired;
            // Runs before any derived constructor body. Overrides can use DataManager and
            // IsDownloadRequired here, but not fields that the derived constructor sets.
            LoadPersistentData();
            // Assigned after loading, so any value LoadPersistentData gave IsWorkingOffline is
            // replaced with false.
            IsWorkingOffline = false;
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to release what an entity holds.
        /// </summary>
        public virtual void DisposeResources(T entity)
        {
        }

        public Type GetHandledType()
        {
            return typeof(T);
        }

        protected void HandleUnauthorizedException(FaultException faultEx)
        {
            // Matches only when the fault code name equals the enum name "Unauthorized". Every
            // other fault becomes a notification instead.
            if (faultEx.Code.Name == HttpStatusCode.Unauthorized.ToString())
            {
                ApplicationManager.Instance.OnUnauthorised();
            }
            else
            {
                Broadcast(new NotificationMessage(
                            string.Format(SYNOLIO.Mobile.Client.Resources.strings.ErrorOccurredTryingToPullItemsToInboundQueue,
                                          GetType().FullName,
                                          typeof(T).FullName,
                                          faultEx.Message),
                    faultEx));
            }
        }
    }
}
