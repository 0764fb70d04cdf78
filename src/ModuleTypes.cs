// The module's own start-up types: the handle slots that keep a managed object inside a native
// struct, the start-up state and the exceptions that a failed start-up throws.
using System;

// Each slot is one GCHandle kept as a 64-bit integer.
internal struct iq { internal long handle; }

internal struct cy { internal long handle; }

internal struct dc { internal long handle; }

internal struct du { internal long handle; }

internal struct dw { internal long handle; }

// Holds the message of the start-up stage that is running (its slot is at offset 0).
internal struct LanguageSupport
{
    internal iq message;
}

internal class ThisModule { }

internal enum __scrt_native_startup_state
{
    __scrt_native_startup_not_started,
    __scrt_native_startup_initializing,
    __scrt_native_startup_initialized
}

internal class ModuleLoadException : Exception
{
    internal ModuleLoadException(string message) : base(message) { }

    internal ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
}

// Thrown when the cleanup after a failed start-up fails too; the cleanup's exception is kept.
internal class ModuleLoadExceptionHandlerException : ModuleLoadException
{
    internal Exception NestedException { get; }

    internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
    {
        NestedException = nestedException;
    }
}

// Runs the module's unload handlers when the domain unloads or the process exits.
internal class ModuleUninitializer
{
    internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

    internal void AddHandler(EventHandler handler)
    {
        AppDomain.CurrentDomain.DomainUnload += handler;
        AppDomain.CurrentDomain.ProcessExit += handler;
    }
}
