namespace SYNOLIO.Mobile
{
    /// <summary>
    /// In order to save memory and launch times create Xml Serializers once per type.
    /// This class provides a central place for retrieval.
    /// </summary>
    /// <remarks>By default, instantiating an XmlSerializer that created using new 
    /// XmlSerializer(typeof(Foo)) will cause the framework to create another
    /// copy of the serializer via CodeDom, thus doubling the memory needed.
    /// Worse, this second serializer is not rooted, so it's a memory leak.
    /// The problem is that this leak is not clearly documented, and it
    /// requires someone to analyze the heap and trace back the cause of
    /// the leak.  <br/>
    /// To solve this problem the type based serializer should be created once
    /// per type.<br/>
    /// This class is thread safe.<br/>
    /// </remarks>
    public static class XmlSerializers
    {
        #region Member Variables
        private static readonly object TypeBasedXmlSerializersLock = new object();
        /// <summary>
        /// Each type is created once and never removed, so every type ever requested stays cached
        /// for the life of the process.
        /// </summary>
        private static System.Collections.Generic.Dictionary<System.Type, System.Xml.Serialization.XmlSerializer> typeBasedXmlSerializers = new System.Collections.Generic.Dictionary<System.Type, System.Xml.Serialization.XmlSerializer>();
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets an XmlSerializer for the type specified.
        /// </summary>
        /// <param name="t">The type.</param>
        /// <returns>An XmlSerializer that is used to serialise a class of the type passed.</returns>
        public static System.Xml.Serialization.XmlSerializer Get(System.Type t)
        {
            System.Xml.Serialization.XmlSerializer parser;
            // Serializer construction happens inside the lock, so a first call for a type blocks
            // other callers until it finishes, and two threads never build duplicates.
            lock (XmlSerializers.TypeBasedXmlSerializersLock)
            {
                if (XmlSerializers.typeBasedXmlSerializers.ContainsKey(t))
                {
                    parser = XmlSerializers.typeBasedXmlSerializers[t];
                }
                else
                {
                    // The single-type constructor is the one the framework caches internally;
                    // constructors that take extra arguments would each build a new assembly.
                    parser = new System.Xml.Serialization.XmlSerializer(t);
                    XmlSerializers.typeBasedXmlSerializers.Add(t, parser);
                }
            }
            return parser;
        }
        #endregion
    }

}
