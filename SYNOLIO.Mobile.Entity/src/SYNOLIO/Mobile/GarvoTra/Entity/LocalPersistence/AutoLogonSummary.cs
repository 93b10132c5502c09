namespace SYNOLIO.Mobile.GarvoTra.Entity.LocalPersistence;

    /// <summary>
    /// This is an entity for AutoLogonSummary which only stores the
    /// AutoLogon credentials that were used.
    /// 
    /// We store only username and password as if username/password is
    /// wrong, it can also be an indication of someone else committing
    /// wrongdoing under that name. 
    /// </summary>
    public class AutoLogonSummary
    {
        
        /// <summary>
        /// Gets or sets Username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets Password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets VehicleId.
        /// </summary>
        public int VehicleId { get; set; }

        /// <summary>
        /// Gets or sets CreationTimestamp.
        /// </summary>
        public DateTime CreationTimestamp { get; set; }

    }
