namespace SYNOLIO.Mobile.Mapping.Android
{
    public class Resource : global::_Microsoft.Android.Resource.Designer.Resource
    {
    }
}
