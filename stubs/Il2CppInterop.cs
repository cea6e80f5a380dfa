// Stand-in for Il2CppInterop: with no IL2CPP runtime here, registering a type and the derived
// constructor hooks do nothing, and a managed behaviour is an ordinary object.
using System;

namespace Il2CppInterop.Runtime.Injection
{
    public static class ClassInjector
    {
        public static void RegisterTypeInIl2Cpp<T>() { }
        public static IntPtr DerivedConstructorPointer<T>() { return IntPtr.Zero; }
        public static void DerivedConstructorBody(object obj) { }
    }
}
