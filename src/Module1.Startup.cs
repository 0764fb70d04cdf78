using System;
using System.Runtime.InteropServices;

// The module's start-up and shut-down state, and the lock object behind its lock.
internal unsafe partial class Module1
{
    // The process exit list is set up.
    internal static bool zr;

    // This domain's native part is set up.
    internal static bool zy;

    // The module finished its start-up.
    internal static bool zp;

    // This domain started the native runtime, so it ends it too.
    internal static bool zv;

    // The unload handler is registered.
    internal static int zt;

    // The unload has run.
    internal static int zn;

    // References to the module: one for each start-up.
    internal static int zs;

    // The lock object's GCHandle, zero when there is none, and the lock's references.
    internal static long aah;

    internal static int aai;

    // The process exit list: begin and end (both encoded) and its size in entries.
    internal static void* aaf;

    internal static void* aaj;

    internal static ulong aag;

    internal static __scrt_native_startup_state __scrt_current_native_startup_state;

    internal static uint __scrt_native_dllmain_reason;

    static Module1()
    {
        LanguageSupport languageSupport;
        ConstructLanguageSupport(&languageSupport);
        try
        {
            Initialize(&languageSupport);
        }
        finally
        {
            DestroyLanguageSupport(&languageSupport);
        }
    }

    // The process exit list is still to be set up.
    internal static bool aui()
    {
        return aag == 0;
    }

    // This domain's exit list is still to be set up.
    internal static bool auj()
    {
        return __exit_list_size_app_domain == 0;
    }

    // The default domain's part runs through its callback; a failure code becomes an exception.
    internal static void aum()
    {
        Marshal.ThrowExceptionForHR(DefaultDomainCallback(null));
    }

    // The start-up stages, each under its own message.
    internal static void aut(LanguageSupport* p)
    {
        InitializeDefaultAppDomain(p);
        if (aui() && !zr)
        {
            SetMessage(&p->message, "The C++ module failed to load during native initialization.\n");
            _initatexit_m();
            zr = true;
        }
        if (auj() && !zy)
        {
            SetMessage(&p->message, "The C++ module failed to load during appdomain initialization.\n");
            // A native start-up that stopped half-way cannot be run again.
            if (__scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_native_startup_initializing)
            {
                throw new InvalidOperationException("The native start-up did not finish.");
            }
            if (__scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_native_startup_not_started)
            {
                __scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_initializing;
                _initatexit_app_domain();
                __scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_initialized;
                zv = true;
            }
            zy = true;
        }
        InitializeUninitializer(p);
        zt = 1;
        zp = true;
    }

    // The final teardown: the process exit list and the native runtime, then the lock's
    // reference that the process exit list took.
    internal static void auw()
    {
        bool hadList = aag != 0;
        UninitializeDomain(null);
        zp = false;
        if (hadList)
        {
            TerminateLock();
        }
    }

    internal static void _exit_callback()
    {
        RunExitList(ref aaf, ref aaj, ref aag);
    }

    internal static void _app_exit_callback()
    {
        if (RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain, ref __exit_list_size_app_domain))
        {
            TerminateLock();
        }
    }

    // Calls an exit list's functions newest first, decoding each, then frees the list; false
    // when there was no list.
    internal static bool RunExitList(ref void* begin, ref void* end, ref ulong size)
    {
        if (size == 0)
        {
            return false;
        }
        void** first = (void**)DecodePointer(begin);
        void** last = (void**)DecodePointer(end);
        while (--last >= first)
        {
            delegate*<void> function = (delegate*<void>)DecodePointer(*last);
            if (function != null)
            {
                function();
            }
        }
        Marshal.FreeHGlobal((IntPtr)first);
        begin = null;
        end = null;
        size = 0;
        return true;
    }

    internal static void avj(object value)
    {
        aah = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToInt64();
    }

    internal static object avk()
    {
        ValueType handle = GetLockHandle();
        return handle == null ? null : ((GCHandle)handle).Target;
    }

    internal static void avl()
    {
        ValueType handle = GetLockHandle();
        if (handle != null)
        {
            ((GCHandle)handle).Free();
            aah = 0;
        }
    }

    // Gives back what the allocator gave: count objects of size bytes.
    internal static void aaq(void* p, ulong count, ulong size)
    {
        delete(p, count * size);
    }

    internal static void aaq(long p, ulong count, ulong size)
    {
        aaq((void*)p, count, size);
    }
}
