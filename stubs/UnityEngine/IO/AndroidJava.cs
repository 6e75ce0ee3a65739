// Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject: there is no Java VM; calls answer a blank Java object or default (null).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>();
        }

        /// <summary>A blank object when an object is asked for, so chained calls reach a default answer.</summary>
        protected static T Answer<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
        }
    }

    public class AndroidJavaException : System.Exception
    {
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>();
        }
    }
}
