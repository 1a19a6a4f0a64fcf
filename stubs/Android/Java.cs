// Stand-in for Java.Lang.Object of Xamarin.Android: the base of the Android objects below.
namespace Java.Lang
{
    public class Object
    {
    }
}
