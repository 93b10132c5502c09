namespace SYNOLIO.Mobile.Entity
{
    /// <summary>
    /// Mobile Entity that abstracts properties for classes that require send status.
    /// </summary>
    [Serializable]
    public abstract class StatusAwareMobileEntity : MobileEntity
    {
        /// <summary>
        /// Defaults to the enum value of zero until it is set.
        /// </summary>
        public SendStatusEnum SendStatus { get; set; }


        protected StatusAwareMobileEntity()
            : base()
        { }
    }
}
