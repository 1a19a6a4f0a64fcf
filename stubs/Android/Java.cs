// Stand-in for Java.Lang.Object of Xamarin.Android: the base of the Android objects below, and
// the Java exception that the stand-in throws where Android does.
namespace Java.Lang
{
    public class Object
    {
    }

    public class IllegalStateException : System.Exception
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }
}
