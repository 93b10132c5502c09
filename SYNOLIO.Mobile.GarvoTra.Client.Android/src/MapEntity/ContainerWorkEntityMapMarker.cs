/*
 * Builds a marker for container work at its planned location. It copies the needed fields from a
 * ContainerWorkEntity into its own properties instead of inheriting them. The entity constructor
 * derives exclusive completion and rejection flags, then calls SetMarkerIcon to pick a green, red
 * or white pin. SetMarkerIcon needs MarkerOptions to exist already. The title joins the action,
 * reference and material. The parameterless constructor leaves everything at its default apart
 * from an empty MarkerOptions.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class ContainerWorkEntityMapMarker : IMarker
    {
        public string MarkerId { get; private set; }

        public Double? Longitude { get; set; }
        public Double? Latitude { get; set; }
        public Boolean IsComplete { get; set; }
        public Boolean IsRejected { get; set; }
        public String ReferenceNumber { get; set; }
        public String MaterialDescription { get; set; }
        public String ActionDescription { get; set; }


        public GPSCoordinate MapCoordinate
        {
            get
            {
                // A missing latitude or longitude becomes 0, so this getter always yields a
                // coordinate rather than null.
                return new GPSCoordinate(
                    Latitude.GetValueOrDefault(),
                    Longitude.GetValueOrDefault());
            }

            set
            {
            }
        }
        public MarkerOptions MarkerOptions { get; set; }
        private void SetMarkerIcon()
        {
            // Completion is checked first, but the constructor never sets both flags. Complete
            // work with no reject reason is green, complete work with a reason is red, and
            // unfinished work is white even when a reject reason is present.
            if (IsComplete)
            {
                MarkerOptions.Icon = MarkerIcon.DefaultGreenMarker;
            }
            else if (IsRejected)
            {
                MarkerOptions.Icon = MarkerIcon.DefaultRedMarker;
            }
            else
            {
                MarkerOptions.Icon = MarkerIcon.DefaultWhiteMarker;
            }
        }

        public InfoWindowContentsType InfoWindowType { get { return InfoWindowContentsType.Other; } }

        public string InfoWindowTitle
        {
            get
            {
                string windowTitle = ActionDescription;

                // Each part is appended with ": " only when it is non-empty. For example, action
                // "Empty", reference "R12" and material "Glass" give "Empty: R12: Glass", while a
                // missing reference gives "Empty: Glass".
                if (!string.IsNullOrEmpty(ReferenceNumber))
                {
                    windowTitle = windowTitle + ": " + ReferenceNumber;
                }
                if (!string.IsNullOrEmpty(MaterialDescription))
                {
                    windowTitle = windowTitle + ": " + MaterialDescription;
                }
                return windowTitle;
            }
        }
        public string InfoWindowString { get; set; }
        public Dictionary<string, string> InfoWindowDictionary { get; set; }

        /// <summary>
        /// Constructor for a pin at the planned location of the container work
        /// </summary>
        public ContainerWorkEntityMapMarker(ContainerWorkEntity containerWorkEntity)
        {
            this.MarkerOptions = new MarkerOptions();
            this.MarkerOptions.IconType = MarkerIconType.Predefined;

            // With a null entity, the id, coordinates and texts stay unset and no icon is chosen,
            // though the icon type is already predefined.
            if (containerWorkEntity != null)
            {
                this.MarkerId = this.GetType().Name + "_" + containerWorkEntity.ContainerWorkId.ToString();
                this.Latitude = containerWorkEntity.PlannedLocation?.Latitude ?? default(double);
                this.Longitude = containerWorkEntity.PlannedLocation?.Longitude ?? default(double);
                this.IsComplete = containerWorkEntity.IsComplete && !containerWorkEntity.RejectReasonId.HasValue;
                this.IsRejected = containerWorkEntity.IsComplete && containerWorkEntity.RejectReasonId.HasValue;
                this.ReferenceNumber = containerWorkEntity.ReferenceNumber;
                this.MaterialDescription = containerWorkEntity.MaterialDescription;
                // Falls back to the WorkType name when the action text is null or empty.
                this.ActionDescription = !string.IsNullOrEmpty(containerWorkEntity.ActionDescription) ? containerWorkEntity.ActionDescription : containerWorkEntity.WorkType.ToString();
                this.SetMarkerIcon();
            }
        }

        public ContainerWorkEntityMapMarker()
        {
            this.MarkerOptions = new MarkerOptions();
        }
    }
}
