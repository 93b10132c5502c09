// Stand-in of Mono.Android (.NET for Android): Android.Database.DataSetObserver.
namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}
