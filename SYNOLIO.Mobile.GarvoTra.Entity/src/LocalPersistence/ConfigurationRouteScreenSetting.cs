namespace SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence
{
    /// <summary>
    /// Describes the settings to enable or disable views on the RoutesView and WorkItemView
    /// </summary>
    public class ConfigurationRouteScreenSetting
    {
        /// <summary>
        /// Enable or Disable the Mapbox Controller on RoutesView and WorkItemView
        /// </summary>
        public bool CheckBoxMapEnabled { get; set; }
        /// <summary>
        /// Enable or Disable the HWServicesContainer class on the RoutesView and WorkItemView, including customer details
        /// within the containers
        /// </summary>
        public bool CheckBoxHWServicesEnabled { get; set; }
        /// <summary>
        /// Enable or Disable the MiniCameraViewController on the RoutesView and WorkItemView
        /// </summary>
        public bool CheckBoxCameraEnabled { get; set; }
    }
}
