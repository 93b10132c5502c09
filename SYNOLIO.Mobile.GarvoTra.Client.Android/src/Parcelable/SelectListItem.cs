using Android.OS;
using System;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Parcelable
{
    /// <summary>
    /// Used to pass a simple, but typed, Name-Id key value pair as a Parcelable object
    /// </summary>
    public class SelectListItem : Java.Lang.Object, IParcelable
    {
        /// <summary>
        /// The id of the select list item
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// The name of the select list item
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Constructs an instance
        /// </summary>
        public SelectListItem()
        {
        }
        /// <summary>
        /// Constructs an instance with the specified id and name
        /// </summary>
        /// <param name="id">The id of the select list item</param>
        /// <param name="name">The name of the select list item</param>
        public SelectListItem(int id, string name)
        {
            this.Id = id;
            this.Name = name;
        }
        /// <summary>
        /// Constructs an instance from a Parcel
        /// </summary>
        /// <param name="parcel">A previous instance (either native or parcelable object) of this type of object</param>
        private SelectListItem(Parcel parcel)
        {
            // Fields must be read in the same order WriteToParcel writes them (Id, then Name), or
            // the values will be misread.
            this.Id = parcel.ReadInt();
            this.Name = parcel.ReadString();
        }
        /// <summary>
        /// Creator, exported as the CREATOR field and used to create instances from a Parcel
        /// </summary>
        [Java.Interop.ExportField("CREATOR")]
        public static GenericParcelableCreator<SelectListItem> GetCreator()
        {
            return _creator;
        }
        /// <summary>
        /// Instance of the creator type to pass back via the GetCreator method.
        /// </summary>
        private static readonly GenericParcelableCreator<SelectListItem> _creator = new GenericParcelableCreator<SelectListItem>((parcel) => new SelectListItem(parcel));
        /// <summary>
        /// Describes the kinds of special objects contained in the marshalled representation of this object.
        /// </summary>
        /// <returns>0, as no special objects are contained</returns>
        public int DescribeContents()
        {
            return 0;
        }
        /// <summary>
        /// Write the Object to a Parcel. The implementation of this function takes primitive member properties of the type and writes them to the Parcel.
        /// </summary>
        /// <param name="dest">A Parcel instance to write the primitive member variables to</param>
        /// <param name="flags">Additional flags about how the object should be written</param>
        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
        {
            // This write order is the wire format the Parcel constructor reads back, so both must
            // change together.
            dest.WriteInt(this.Id);
            dest.WriteString(this.Name);
        }
    }
    /// <summary>
    /// Defines a method for creating instances of T from a parcel, which is then used by a factory delegate to populate with actual data
    /// </summary>
    public sealed class GenericParcelableCreator<T> : Java.Lang.Object, IParcelableCreator where T : Java.Lang.Object, new()
    {
        /// <summary>
        /// Holds the factory delegate used with the Parcelable type.
        /// </summary>
        private readonly Func<Parcel, T> _createFunc;
        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// <param name="createFromParcelFunc">The factory function used to create instances of T</param>
        public GenericParcelableCreator(Func<Parcel, T> createFromParcelFunc)
        {
            _createFunc = createFromParcelFunc;
        }
        /// <summary>
        /// Creates an instance of the type from a parcel by applying the factory function
        /// </summary>
        /// <param name="source">The parcel containing an instance of T</param>
        /// <returns>An instance of T</returns>
        public Java.Lang.Object CreateFromParcel(Parcel source)
        {
            // The whole read is delegated to the factory, so the creator does not depend on T's
            // field layout.
            return _createFunc(source);
        }
        /// <summary>
        /// Creates an array of instances of T, pre-populated with empty instances
        /// </summary>
        /// <param name="size">Size of the array</param>
        /// <returns>An array of instances of T</returns>
        public Java.Lang.Object[] NewArray(int size)
        {
            // Each slot gets a fresh empty T rather than null, so a size of 0 gives an empty array
            // and any other size gives that many default objects.
            var array = new T[size];
            for (int i = 0; i < size; i++)
            {
                array[i] = new T();
            }
            return array;
        }
    }
}
