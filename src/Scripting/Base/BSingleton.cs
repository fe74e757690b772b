using System;

namespace PelbeRio
{
    public class BSingleton<T> : NoneMonoScript where T : NoneMonoScript
    {
        static readonly object syslock = new object();
        static T instance;
        public static T I{
            get {
                Instantiation();
                return instance;
            }
        }

        /// <summary>
        /// The first null check skips the lock once the instance exists. The second check, under
        /// syslock, makes a thread that waited on the lock reuse the instance the first thread
        /// built. Passing true to CreateInstance allows a non-public parameterless constructor.
        /// </summary>
        public static void Instantiation(){
            if (instance == null) {
                lock (syslock) {
                    if (instance == null) {
                        instance = (T)Activator.CreateInstance(typeof(T),true);     // must public construct
                    }
                }
            }
        }
    }
}
