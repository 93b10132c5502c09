using SYNOLIO.GPSMatching;
using SYNOLIO.Mobile.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    /// <summary>
    /// Represents a route item entity.
    /// </summary>
    public interface IRouteItemEntity : IWorkItemEntity, IMobileEntity, IGPSMatchableItem, IChildMobileEntity
    {
        /// <summary>
        /// Gets or sets the route item id - this is also the work item id.
        /// </summary>
        /// <value>The route item id.</value>
        int RouteItemId { get; }

        /// <summary>
        /// Gets or sets the route id.
        /// </summary>
        /// <value>The route id.</value>
        int RouteId { get; set; }

        /// <summary>
        /// Gets or sets the route group id.
        /// </summary>
        /// <value>The route group id.</value>
        int? RouteGroupId { get; set; }

        /// <summary>
        /// Gets or sets the route group.
        /// </summary>
        /// <value>The route group.</value>
        [JsonIgnore]
        RouteGroupEntity RouteGroup { get; set; }

        /// <summary>
        /// Gets or sets whether or not the parent group should get completed when this route item completes.
        /// </summary>
        /// <value>Is parent group complete.</value>
        bool IsParentGroupComplete { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the route item should complete itself as unserviced when the parent group completes.
        /// </summary>
        /// <value><c>true</c> if the item should complete as unserviced; otherwise, <c>false</c>.</value>
        bool IsUnservicedOnComplete { get; set; }

        /// <summary>
        /// When true, indicates that the route item id overlay should be shown.
        /// </summary>
        /// <value><c>true</c> if the overlay should be shown; otherwise, <c>false</c>.</value>
        bool ShouldAddRouteItemIdOverlay { get; set; }

        /// <summary>
        /// Gets or sets the date/time at which the route item was queued by the driver, if applicable.
        /// </summary>
        /// <value>The date/time at which the route item was queued by the driver, or null.</value>
        DateTime? QueuedByDriverTimestamp { get; set; }

        /// <summary>
        /// Countdown in seconds before the route item is sent to the server.
        /// </summary>
        int SecondsUntilSentToServer { get; set; }

        /// <summary>
        /// Gets or sets the actioned information.
        /// </summary>
        /// <value>The actioned information.</value>
        ActionedInformation ActionedInformation { get; set; }

        /// <summary>
        /// Text for the chosen reject reason, kept alongside the id so it can be shown without a
        /// lookup.
        /// </summary>
        string RejectReasonDescription { get; set; }

        string RejectReasonAdditionalNotes { get; set; }

        string CustomerSiteName { get; set; }

        string CustomerName { get; set; }

        /// <summary>
        /// Read-only, so it is built from the separate address parts below rather than stored.
        /// </summary>
        string Address { get; }

        string HouseNumber { get; set; }

        string AddressLine1 { get; set; }

        string AddressLine2 { get; set; }

        string AddressLine3 { get; set; }

        string AddressLine4 { get; set; }

        string AddressLine5 { get; set; }

        string PostCode { get; set; }

        string ContactName { get; set; }

        string ContactPhone { get; set; }

        string ContactOtherPhone { get; set; }

        /// <summary>
        /// The times when the site can be accessed; may be empty when none are set.
        /// </summary>
        List<AccessTime> AccessTimes { get; set; }

        /// <summary>
        /// Read-only blocks built from the address parts for display in two sections.
        /// </summary>
        string AddressBlockOne { get; }

        string AddressBlockTwo { get; }

        /// <summary>
        /// Read-only checks, so they follow the latitude and longitude values held at the time they
        /// are read.
        /// </summary>
        bool HasValidCoordinates { get; }

        /// <summary>
        /// Looks at the site area coordinates, which are nullable and may be absent.
        /// </summary>
        bool HasValidCustomerSiteAreaCoordinates { get; }

        bool IsCallout { get; set; }

        /// <summary>
        /// Only meaningful when IsCallout is true.
        /// </summary>
        bool IsCalloutAccepted { get; set; }

        bool IsModifiedByDriver { get; set; }

        string Notes { get; set; }

        string DriverNotes { get; set; }

        string DriverFeedback { get; set; }

        /// <summary>
        /// When true, driver feedback is kept apart from DriverNotes instead of sharing it.
        /// </summary>
        bool UseSeparateDriverFeedbackNotes { get; set; }

        /// <summary>
        /// Ids of extras linked to this item, compared with the applied extras listed below.
        /// </summary>
        List<int> AssociatedWorkItemExtrasIds { get; set; }
        List<RouteItemFlagEntity> InformationFlags { get; set; }
        List<WorkItemAppliedExtraEntity> WorkItemAppliedExtras { get; set; }
        /// <summary>
        /// Read-only, so it is worked out from the item's state and cannot be set directly.
        /// </summary>
        bool IsActionable { get; }
        /// <summary>
        /// Set when the item is taken away from this device while it still holds a copy.
        /// </summary>
        bool IsDeallocated { get; set; }
        string CustomerSiteAreaDescription { get; set; }
        double? CustomerSiteAreaLatitude { get; set; }
        double? CustomerSiteAreaLongitude { get; set; }
        string DriverInstructions { get; set; }

        /// <summary>
        /// Marks an item that was sent again after it had already been completed.
        /// </summary>
        bool IsResentAfterCompletion { get; set; }

        /// <summary>
        /// Read-only text built from the item's fields for matching in search.
        /// </summary>
        string SearchString { get; }

        string LongFormatAddress { get; set; }

        string ShortFormatAddress { get; set; }

        bool IsNewCustomer { get; set; }

        bool IsShredded { get; set; }
    }
}
