/*
 * Plots a single container lift as a dot marker. It copies the export reference, tag, position,
 * net weight and collection time from a MappedLift into its own properties. The dot is green for a
 * matched lift and orange otherwise. The title and info window both show the collection time in
 * local time and the net weight. The id, info window and title are rebuilt on each read.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.Entity.Mapping;
using SYNOLIO.Mobile.GarvoTra.Entity;
using System;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.MapEntity
{
    public class LiftEventMapMarker : IMarker
    {
        public string MarkerId
        {
            get
            {
                // With a null lift the reference stays null, so the id is just
                // "LiftEventMapMarker_".
                return this.GetType().Name + "_" + ExportReference;
            }
        }

        public string ExportReference { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Tag { get; set; }
        public DateTime? CollectionTimeStamp { get; set; }
        public decimal NetWeight { get; set; }

        public LiftEventMapMarker(MappedLift lift)
        {
            MarkerOptions = new MarkerOptions 
            { 
                Icon = MarkerIcon.DefaultDotMarker,
                IconType = MarkerIconType.Predefined
            };

            if (lift != null)
            {
                this.ExportReference = lift.ExportReference;
                this.Tag = lift.Tag;
                this.Latitude = lift.Latitude;
                this.Longitude = lift.Longitude;
                this.NetWeight = lift.NetWeight;
                this.CollectionTimeStamp = lift.CollectionTimeStamp;

                // A null lift leaves the colour unset, so only the predefined dot icon applies.
                MarkerOptions.Color = lift.IsMatched ? MapColor.Green : MapColor.Orange;
            }
        }

        public Dictionary<string, string> InfoWindowDictionary
        {
            get
            {
                var infoWindow = new Dictionary<string, string>();

                // The Time and Tag rows appear only when present, so the dictionary holds one to
                // three entries. Weight is always added.
                if (this.CollectionTimeStamp.HasValue)
                {
                    infoWindow.Add("Time", this.CollectionTimeStamp.Value.ToLocalTime().ToShortTimeString());
                }
                infoWindow.Add("Weight", this.NetWeight.ToString());

                if (!string.IsNullOrWhiteSpace(this.Tag))
                {
                    infoWindow.Add("Tag", this.Tag);
                }

                return infoWindow;
            }
        }

        public string InfoWindowString { get; set; }

        public string InfoWindowTitle
        {
            get
            {
                var infoWindowTitle = string.Empty;

                // Without a timestamp the title is empty. With one, it joins the localized time
                // label, the short local time, the localized weight label and the net weight, with
                // a colon after each label. ToLocalTime treats a timestamp of unspecified kind as
                // UTC.
                if (this.CollectionTimeStamp.HasValue)
                {
                    infoWindowTitle = $"{infoWindowTitle}{Resources.strings.Time}: {this.CollectionTimeStamp.Value.ToLocalTime().ToShortTimeString()} {Resources.strings.Weight}: {this.NetWeight.ToString()}";
                    return infoWindowTitle;
                }

                return string.Empty;
            }
        }

        public InfoWindowContentsType InfoWindowType
        {
            get
            {
                return InfoWindowContentsType.KeyValuePair;
            }
        }

        public MarkerOptions MarkerOptions { get; set; }


        public GPSCoordinate MapCoordinate
        {
            get
            {
                return new GPSCoordinate(
                    this.Latitude,
                    this.Longitude);
            }

            set
            {

            }
        }
    }
}
